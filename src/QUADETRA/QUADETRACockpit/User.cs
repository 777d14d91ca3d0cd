/*
 * Registers, updates and clears the player's server record and keeps the player id in
 * CockpitPrefs, where Cockpit.InitUser reads it. Register posts the device details from a worker
 * thread, parses the reply on another thread and reports an id plus one of the REGISTER constants.
 * Update and DeleteData send PUT and DELETE requests for the stored id. Update always calls back;
 * DeleteData reports true only for a parsed success reply. Login records a login log.
 */
using UnityEngine;
using System;
using QUADETRA.QUADETRALogger;
using QUADETRA.QUADETRAConfig;
using QUADETRA.QUADETRAUtils;
using System.Collections.Generic;
using QUADETRA.QUADETRALoom;
using System.Threading;

namespace QUADETRA.QUADETRACockpit
{
	public class User : SyncObject<User>
	{
		/// <summary>
		/// Zero marks a player with no server record; Cockpit registers whenever Id equals it.
		/// </summary>
		public const int USER_ID_DOES_NOT_EXIST = 0;

		/// <summary>
		/// Outcomes passed to onUserRegistered as its second argument.
		/// </summary>
		public const int REGISTER_SUCCEED = 1;
		public const int REGISTER_FAILED_USER_EXIST = 2;
		public const int REGISTER_FAILED_ERROR = 3;

		/// <summary>
		/// Backed by CockpitPrefs rather than a field, so every User reads and writes the same
		/// stored id.
		/// </summary>
		public int Id
		{
			private set { CockpitPrefs.UserId = value; }
			get { return CockpitPrefs.UserId; }
		}

		protected override void Init ()
		{
			base.Init ();

			Logger.d(Logger.Type.Cockpit, "Initializing user...");
		}

		/// <summary>
		/// userId is the stored id for success and existing-user results, and zero on error.
		/// </summary>
		public delegate void onUserRegistered(int userId, int registrationStatus);
		/// <summary>
		/// Outcomes: no response, non-200, a failed request or a parse error give (0,
		/// REGISTER_FAILED_ERROR); a success reply stores data.id and gives REGISTER_SUCCEED; an
		/// existing-user reply stores the server's id and gives REGISTER_FAILED_USER_EXIST.
		/// </summary>
		public void Register(string platform,
		                     int gameId,
		                     string deviceIdentifier,
		                     string deviceModel,
		                     string systemVersion,
		                     string language,
		                     string location,
		                     string gameVersion,
		                     bool pushNotifications,
		                     string pushToken,
		                     bool deviceJailbroken,
		                     string gameCenterUsername,
		                     onUserRegistered callback)
		{
			Logger.d(Logger.Type.Cockpit, "Registering user...");

			Dictionary<string, string> parameters = UserParamsToDict (platform, gameId, deviceIdentifier, deviceModel, systemVersion,
				                                        language, location, gameVersion, pushNotifications,
				                                        pushToken, deviceJailbroken, gameCenterUsername);

			// Register returns at once; the POST is started from a worker thread.
			Loom.StartSingleThread(delegate()
			{
				CockpitHttp.Post(Urls.RegisterUser(),
					parameters,
					delegate(global::BestHTTP.HTTPRequest request, global::BestHTTP.HTTPResponse response)
				{
					// These two early failures call back directly on whatever thread runs this
					// handler, not through DispatchToMainThread like the later outcomes.
					if(response == null)
					{
						Logger.e(Logger.Type.Cockpit, "Register user - response is null");
						if(callback != null)
						{
							callback(USER_ID_DOES_NOT_EXIST, REGISTER_FAILED_ERROR);
						}

						return;
					}

					if(response.StatusCode != 200)
					{
						Logger.e(Logger.Type.Cockpit, "Register user response error - " + response.Message);

						if(callback != null)
						{
							callback(USER_ID_DOES_NOT_EXIST, REGISTER_FAILED_ERROR);
						}

						return;
					}

					// Parsing runs on a separate worker thread, and every callback from here on is
					// dispatched to the main thread.
					Loom.StartSingleThread(delegate()
					{
						if(CockpitHttp.RequestFailed(request))
						{
							Logger.e(Logger.Type.Cockpit, "Unable to register user");

							if(callback != null)
							{
								Loom.DispatchToMainThread(delegate()
								{
									callback(USER_ID_DOES_NOT_EXIST, REGISTER_FAILED_ERROR);
								});
							}

							return;
						}

						try
						{
							var jsonResponse = CockpitHttp.ParseJson(response.DataAsText);
							Logger.d(Logger.Type.Cockpit, jsonResponse.ToString());

							// A failed reply that is not the existing-user message reports failure
							// with id zero.
							if(CockpitHttp.RequestFailed(jsonResponse))
							{
								string message = jsonResponse["message"].ToString();
								// Matched by exact text, so any change to the server message turns
								// this case into a failed registration.
								if(message == "User already exists")
								{
									Logger.d(Logger.Type.Cockpit, "User already exist");

									// The existing user's id is stored before reporting, so
									// Cockpit's DeleteData and Update calls act on it.
									Id = int.Parse(jsonResponse["data"]["id"].ToString());

									if(callback != null)
									{
										Loom.DispatchToMainThread(delegate()
										{
											callback(Id, REGISTER_FAILED_USER_EXIST);
										});
									}

									return;
								}

								if(callback != null)
								{
									Loom.DispatchToMainThread(delegate()
									{
										callback(USER_ID_DOES_NOT_EXIST, REGISTER_FAILED_ERROR);
									});
								}

								return;
							}

							// Id is written on the worker thread before the main-thread callback
							// runs, so the callback sees the new value.
							Id = int.Parse(jsonResponse["data"]["id"].ToString());

							if(callback != null)
							{
								Loom.DispatchToMainThread(delegate()
								{
									callback(Id, REGISTER_SUCCEED);
								});
							}
						}
						catch(Exception e)
						{
							// A missing data.id or non-integer text lands here and reports the
							// error pair.
							if(callback != null)
							{
								Loom.DispatchToMainThread(delegate()
								{
									callback(USER_ID_DOES_NOT_EXIST, REGISTER_FAILED_ERROR);
								});
							}
						}

					}, System.Threading.ThreadPriority.Normal, true);

				},	delegate(BestHTTP.HTTPRequest request)
				{
					request.Send();
				});
			}, System.Threading.ThreadPriority.Normal, true);
		}

		public delegate void onUserUpdated();
		/// <summary>
		/// Sends the same fields as Register as a PUT for the stored Id. The callback carries no
		/// result: it fires on no response, on an error status and after a 200 reply, whose JSON is
		/// parsed only for logging.
		/// </summary>
		public void Update(string platform,
		                     int gameId,
		                     string deviceIdentifier,
		                     string deviceModel,
		                     string systemVersion,
		                     string language,
		                     string location,
		                     string gameVersion,
		                     bool pushNotifications,
		                     string pushToken,
		                     bool deviceJailbroken,
		                     string gameCenterUsername,
		                     onUserUpdated callback)
		{
			Logger.d(Logger.Type.Cockpit, "Updating user...");

			Dictionary<string, string> parameters = UserParamsToDict (platform, gameId, deviceIdentifier, deviceModel, systemVersion,
				language, location, gameVersion, pushNotifications,
				pushToken, deviceJailbroken, gameCenterUsername);

			CockpitHttp.Put(Urls.UpdateUser(Id),
				parameters,
				delegate (global::BestHTTP.HTTPRequest req, global::BestHTTP.HTTPResponse response)
				{
					if(response == null)
					{
						Logger.e(Logger.Type.Cockpit, "Update user - response is null");
						if(callback != null)
						{
							callback();
						}

						return;
					}

					if(response.StatusCode != 200)
					{
						Logger.e(Logger.Type.Cockpit, "Update user response error - " + response.Message);

						if(callback != null)
						{
							callback();
						}

						return;
					}

					Loom.StartSingleThread(delegate()
					{
						// With no callback the reply is not even logged.
						if(callback == null)
						{
							return;
						}

						try
						{
							var jsonResponse = CockpitHttp.ParseJson(response.DataAsText);
							Loom.DispatchToMainThread(delegate()
							{
								Logger.d(Logger.Type.Cockpit, jsonResponse.ToString());
							});
						}
						catch(Exception e)
						{}

						// Parse errors are swallowed above, so the callback still runs.
						Loom.DispatchToMainThread(delegate()
						{
							callback();
						});

					}, System.Threading.ThreadPriority.Normal, true);
				},	delegate(BestHTTP.HTTPRequest request)
				{
					request.Send();
				});
		}

		public delegate void onUserDataDeleted(bool success);
		/// <summary>
		/// Asks the server to delete this user's data for gameId. No response, non-200, unparsable
		/// JSON or a reply that RequestSucceeded rejects all give false; only a passing reply gives
		/// true.
		/// </summary>
		public void DeleteData(int gameId, onUserDataDeleted callback)
		{
			Logger.d(Logger.Type.Cockpit, "Deleting user data - userId: " + Id + ", gameId: " + gameId);

			CockpitHttp.Delete(Urls.DeleteUserData(Id, gameId),
				delegate (global::BestHTTP.HTTPRequest req, global::BestHTTP.HTTPResponse response)
				{
					if(response == null)
					{
						Logger.e(Logger.Type.Cockpit, "Delete user data - response is null");
						if(callback != null)
						{
							callback(false);
						}

						return;
					}

					if(response.StatusCode != 200)
					{
						Logger.e(Logger.Type.Cockpit, "Delete user data response error - " + response.Message);

						if(callback != null)
						{
							callback(false);
						}

						return;
					}

					Loom.StartSingleThread(delegate()
					{
						if(callback == null)
						{
							return;
						}

						try
						{
							var jsonResponse = CockpitHttp.ParseJson(response.DataAsText);
							Loom.DispatchToMainThread(delegate()
							{
								Logger.d(Logger.Type.Cockpit, jsonResponse.ToString());
							});

							if(CockpitHttp.RequestSucceeded(jsonResponse))
							{
								Loom.DispatchToMainThread(delegate()
								{
									callback(true);
								});

								return;
							}
						}
						catch(Exception e)
						{}

						Loom.DispatchToMainThread(delegate()
						{
							callback(false);
						});

					}, System.Threading.ThreadPriority.Normal, true);
				},	delegate(BestHTTP.HTTPRequest request)
				{
					request.Send();
				});
		}

		/// <summary>
		/// Clears the stored id so the next InitUser registers a new user.
		/// </summary>
		public void ResetUserOnFail()
		{
			Id = USER_ID_DOES_NOT_EXIST;
		}

		public delegate void OnUserInfoRetrieved(int id);

		/// <summary>
		/// Builds the form fields shared by Register and Update; gameId is sent as decimal text and
		/// both flags as "1" or "0", so pushNotifications true gives "1".
		/// </summary>
		private Dictionary<string, string> UserParamsToDict(string platform,
		                                                    int gameId,
		                                                    string deviceIdentifier,
		                                                    string deviceModel,
		                                                    string systemVersion,
		                                                    string language,
		                                                    string location,
		                                                    string gameVersion,
		                                                    bool pushNotifications,
		                                                    string pushToken,
		                                                    bool deviceJailbroken,
		                                                    string gameCenterUsername)
		{
			return new Dictionary<string, string>{
					{ "platform",           platform },
					{ "gameId",             gameId.ToString() },
					{ "deviceIdentifier",   deviceIdentifier },
					{ "deviceModel",        deviceModel },
					{ "systemVersion",      systemVersion },
					{ "language",           language },
					{ "location",           location },
					{ "gameVersion",        gameVersion },
					{ "pushNotifications",  pushNotifications ? "1" : "0" },
					{ "pushToken",          pushToken },
					{ "deviceJailbroken",   deviceJailbroken ? "1" : "0" },
					{ "gameCenterUsername", gameCenterUsername}
					};
		}

		/// <summary>
		/// Saves a login entry through the UserLoginLogger singleton; Cockpit calls this once user
		/// init is done.
		/// </summary>
		public void Login()
		{
			SyncObject<UserLoginLogger>.Instance.SaveLog();
			Logger.d(Logger.Type.Cockpit, "User Logged-In.");
		}

		public override string ToString ()
		{
			return string.Format("[User: Id={0}]", Id);
		}
	}
}
