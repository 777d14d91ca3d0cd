using System.Collections.Generic;
using System.Linq;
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
			var tables = releaseManagers.OfType<JObject>()
				.Where(t => (int)t["version"] > CockpitPrefs.GetReleaseManagerTableVersion((string)t["name"]))
				.Select(t =>
				{
					string name = Quote((string)t["name"]);
					List<JObject> rows = t["rows"].OfType<JObject>().ToList();
					List<string> columns = rows.SelectMany(r => r.Properties().Select(p => p.Name)).Distinct().ToList();
					return new
					{
						Name = (string)t["name"],
						Version = (int)t["version"],
						Rows = rows.Count,
						Create = "CREATE TABLE " + name + "(" + (columns.Count == 0 ? "id INTEGER PRIMARY KEY" :
							string.Join(",", columns.Select(c => Quote(c) + (c == "id" ? " INTEGER PRIMARY KEY" : "")))) + ")",
						Drop = "DROP TABLE IF EXISTS " + name,
						Insert = "INSERT INTO " + name + "(" + string.Join(",", columns.Select(Quote)) + ") VALUES " +
							string.Join(",", rows.Select(r => "(" + string.Join(",", columns.Select(c => "?")) + ")")),
						Values = rows.SelectMany(r => columns.Select(c => Value(r[c]))).ToArray()
					};
				}).ToList();
			int counter = tables.Count;
			if (counter == 0)
			{
				callback(true);
				return;
			}
			Tallador db = Tallador.Instance;
			foreach (var table in tables)
			{
				OnReleaseManagerInitialized stored = delegate(bool ok)
				{
					if (ok)
					{
						CockpitPrefs.SetReleaseManagerTableVersion(table.Name, table.Version);
						Logger.d(Logger.Type.Cockpit, "Release manager " + table.Name + " updated to version " + table.Version);
					}
					else
					{
						Logger.e(Logger.Type.Cockpit, "Unable to update release manager " + table.Name);
					}
					counter = CheckReleaseManagerCounter(counter, callback);
				};
				// Tallador runs each statement on its own thread, so each one waits for the one before.
				db.ExecuteNonQuery(table.Drop, delegate(int dropped)
				{
					db.ExecuteNonQuery(table.Create, delegate(int created)
					{
						if (table.Rows == 0)
						{
							stored(true);
							return;
						}
						db.ExecuteNonQuery(table.Insert, delegate(int inserted)
						{
							stored(inserted == table.Rows);
						}, table.Values);
					});
				});
			}
		}

		private static string Quote(string identifier)
		{
			return "\"" + identifier.Replace("\"", "\"\"") + "\"";
		}

		private static object Value(JToken token)
		{
			return token is JValue ? ((JValue)token).Value : token?.ToString(Newtonsoft.Json.Formatting.None);
		}
	}
}
