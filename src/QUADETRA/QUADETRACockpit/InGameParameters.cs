/*
 * Static facade over CockpitPrefs for in-game parameters. Values are stored via ToString under a
 * prefixed key, read back as strings typed object, and kept alongside a last-updated timestamp.
 */
namespace QUADETRA.QUADETRACockpit
{
	public class InGameParameters 
	{
		public InGameParameters () {}

		public static object GetParam(string igpName)
		{
			return CockpitPrefs.GetInGameParameter (igpName);
		}

		public static void SetParam(string igpName, object Value)
		{
			CockpitPrefs.SetInGameParameter (igpName, Value);
		}

		public static long LastUpdated 
		{
			get
			{
				return CockpitPrefs.InGameParametersLastUpdated;
			}

			set
			{
				CockpitPrefs.InGameParametersLastUpdated = value;
			}
		}
	}
}
