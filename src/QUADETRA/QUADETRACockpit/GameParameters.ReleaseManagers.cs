using System;
using System.Collections.Generic;
using Newtonsoft.Json.Linq;
using QUADETRA.QUADETRALogger;
using QUADETRA.QUADETRATallador;

namespace QUADETRA.QUADETRACockpit
{
	/// <summary>
	/// Release managers: server-kept tables copied into the local database. An element is
	/// {"name":"Table","version":2,"rows":[{"id":1,"coins":50},…]}; a table newer than its stored
	/// version is made again with that version's columns and rows (an "id" column is the integer
	/// primary key, the others keep the values' own types) and then stores the new version.
	/// </summary>
	public partial class GameParameters
	{
		void InitReleaseManagers(JArray releaseManagers, OnReleaseManagerInitialized callback)
		{
			// Every table's statements are built first, so a malformed element fails before any write.
			Action updates = null;
			int counter = 0;
			foreach(JObject table in releaseManagers.Children<JObject>())
			{
				int version = (int)table["version"];
				string name = (string)table["name"];
				if(version <= CockpitPrefs.GetReleaseManagerTableVersion(name))
				{
					continue;
				}

				List<JObject> rows = new List<JObject>(table["rows"].Children<JObject>());
				List<string> columns = new List<string>();
				string definitions = "", names = "", marks = "";
				foreach(JObject row in rows)
				{
					foreach(JProperty property in row.Properties())
					{
						if(!columns.Contains(property.Name))
						{
							string separator = columns.Count == 0 ? "" : ",";
							columns.Add(property.Name);
							definitions += separator + Quote(property.Name) + (property.Name == "id" ? " INTEGER PRIMARY KEY" : "");
							names += separator + Quote(property.Name);
							marks += separator + "?";
						}
					}
				}

				string create = "CREATE TABLE " + Quote(name) + "(" + (columns.Count == 0 ? "id INTEGER PRIMARY KEY" : definitions) + ")";
				string insert = "INSERT INTO " + Quote(name) + "(" + names + ") VALUES ";
				List<object> values = new List<object>();
				for(int i = 0; i < rows.Count; i++)
				{
					insert += (i == 0 ? "(" : ",(") + marks + ")";
					foreach(string column in columns)
					{
						values.Add(Value(rows[i][column]));
					}
				}

				OnReleaseManagerInitialized stored = delegate(bool ok)
				{
					if(ok)
					{
						CockpitPrefs.SetReleaseManagerTableVersion(name, version);
						Logger.d(Logger.Type.Cockpit, "Release manager " + name + " updated to version " + version);
					}
					else
					{
						Logger.e(Logger.Type.Cockpit, "Unable to update release manager " + name);
					}
					counter = CheckReleaseManagerCounter(counter, callback);
				};
				counter++;
				updates += delegate
				{
					Tallador db = Tallador.Instance;
					// Tallador runs each statement on its own thread, so each one waits for the one before.
					db.ExecuteNonQuery("DROP TABLE IF EXISTS " + Quote(name), delegate(int dropped)
					{
						db.ExecuteNonQuery(create, delegate(int created)
						{
							if(rows.Count == 0)
							{
								stored(true);
								return;
							}
							db.ExecuteNonQuery(insert, delegate(int inserted)
							{
								stored(inserted == rows.Count);
							}, values.ToArray());
						});
					});
				};
			}

			if(counter == 0)
			{
				callback(true);
				return;
			}
			updates();
		}

		private static string Quote(string identifier)
		{
			return "\"" + identifier.Replace("\"", "\"\"") + "\"";
		}

		private static object Value(JToken token)
		{
			if(token is JValue)
			{
				return ((JValue)token).Value;
			}
			return token == null ? null : token.ToString(Newtonsoft.Json.Formatting.None);
		}
	}
}
