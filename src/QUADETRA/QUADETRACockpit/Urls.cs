/*
 * Builds full Cockpit REST endpoint URLs by appending a path template to the host and filling each
 * "?" placeholder in order with a caller-supplied argument. Each public method pairs one template
 * with its arguments. The host is copied once from CockpitHttp.Host when this class is first used.
 */
namespace QUADETRA.QUADETRACockpit
{
	public class Urls 
	{
		private const string PATH_GET_ACCESS_TOKEN = "rest/auth/";
		private const string PATH_GET_GAME_INFO = "rest/games/?/";
		private const string PATH_REGISTER_USER = "rest/users/";
		private const string PATH_DELETE_USER_DATA = "rest/users/?/games/?/data/";
		private const string PATH_UPDATE_USER = "rest/users/?/";
		private const string PATH_GET_GAME_PARAMETERS = "rest/users/?/games/?/parameters/";
		private const string PATH_POST_USER_LOGIN_LOGS = "rest/users/?/games/?/users-login/";
		private const string PATH_POST_PROMOTION_LOGS = "rest/users/?/games/?/promotions-logs/";
		private const string PATH_GET_USER_PROMOTIONS = "rest/users/?/games/?/promotions/";

		/// <summary>
		/// Reading CockpitHttp.Host here triggers CockpitHttp's own static initialization first, so
		/// this copy always matches the host it chose.
		/// </summary>
		private static readonly string host;

		static Urls()
		{
			host = CockpitHttp.Host;
		}

		public static string GenerateAccessToken()
		{
			return BuildUrl (PATH_GET_ACCESS_TOKEN);
		}

		public static string GetGameInfo(string gameName)
		{
			return BuildUrl (PATH_GET_GAME_INFO, new object[] {gameName});
		}

		public static string RegisterUser()
		{
			return BuildUrl (PATH_REGISTER_USER);
		}

		public static string DeleteUserData(int userId, int gameId)
		{
			return BuildUrl (PATH_DELETE_USER_DATA, new object[] {userId, gameId});
		}

		public static string UpdateUser(int userId)
		{
			return BuildUrl (PATH_UPDATE_USER, new object[] {userId});
		}

		public static string GetGameParameters(int userId, int gameId)
		{
			return BuildUrl (PATH_GET_GAME_PARAMETERS, new object[] {userId, gameId});
		}

		public static string PostUserLoginLogs(int userId, int gameId)
		{
			return BuildUrl (PATH_POST_USER_LOGIN_LOGS, new object[] {userId, gameId});
		}

		public static string PostPromotionLogs(int userId, int gameId)
		{
			return BuildUrl (PATH_POST_PROMOTION_LOGS, new object[] {userId, gameId});
		}

		public static string GetUserPromotions(int userId, int gameId)
		{
			return BuildUrl (PATH_GET_USER_PROMOTIONS, new object[] {userId, gameId});
		}

		/// <summary>
		/// Fills placeholders left to right, one per argument: for example, DeleteUserData(7, 3)
		/// gives host + "rest/users/7/games/3/data/". Fewer arguments than placeholders leave "?"
		/// in the URL, while extra arguments find no match and change nothing.
		/// </summary>
		private static string BuildUrl(string urlPath, object[] pathVars = null)
		{
			string url = host + urlPath;

			if (pathVars != null) 
			{
				foreach (object pathVar in pathVars) 
				{
					System.Text.RegularExpressions.Regex regEx = new System.Text.RegularExpressions.Regex (System.Text.RegularExpressions.Regex.Escape("?"));
					url = regEx.Replace(url, pathVar.ToString(), 1);
				}
			}

			return url;
		}
	}
}
