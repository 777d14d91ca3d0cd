/*
 * Exercises a SQLite wrapper on a fresh device per test: asynchronous calls that answer through
 * callbacks once frames run, their synchronous twins, logged errors that give empty or zero
 * results, upgrading from a bundled database by stored version, building tables from CSV defaults,
 * and the CSV parsers. Coin, Gem and Pearl are the row types, each keyed by an integer Id.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using QUADETRA.QUADETRATallador;
using SQLite;
using UnityEngine;
using Xunit;

namespace Tests
{
	public class Coin
	{
		[PrimaryKey] public int Id { get; set; }
		public string Theme { get; set; }
	}

	public class Gem
	{
		[PrimaryKey] public int Id { get; set; }
		public string Name { get; set; }
		public int Carats { get; set; }
	}

	public class Pearl
	{
		[PrimaryKey] public int Id { get; set; }
		public float Weight { get; set; }
		public bool Round { get; set; }
	}

	public class TalladorTests
	{
		// Starts an async call; checks that it answers on the main thread, and only once frames run.
		static T Wait<T>(Action<Action<T>> call)
		{
			// The -1 sentinel must still hold right after the call, so an answer given before
			// returning fails; Until then runs frames for up to 20 seconds, and the recorded id
			// must be the test's own thread.
			int thread = -1;
			T got = default;
			call(r => { got = r; thread = Environment.CurrentManagedThreadId; });
			Assert.Equal(-1, thread);
			Assert.True(Play.Until(() => thread != -1));
			Assert.Equal(Environment.CurrentManagedThreadId, thread);
			return got;
		}

		static List<string> Themes(List<Coin> rows) => rows.ConvertAll(c => c.Theme);

		[Fact]
		public void StoreWritesReadsAndDeletesRows() => Isolated.Run(() =>
		{
			Play.NewDevice();
			Tallador db = Tallador.Instance;
			// CreateTable and DropTable call back with no value, so the callback is wrapped to
			// pass 0.
			Wait<int>(cb => db.CreateTable<Coin>(() => cb(0)));
			Assert.True(db.TableExist("Coin"));
			Assert.Equal(new[] { "Id", "Theme" }, Wait<List<string>>(cb => db.TableColumns("Coin", cb.Invoke)));
			int n = -1;
			// InsertSync has set n by the time it returns, with no frames run.
			db.InsertSync(new Coin { Id = 1, Theme = "Snow" }, x => n = x);
			Assert.Equal(1, n);
			Assert.Equal(1, Wait<int>(cb => db.Insert(new Coin { Id = 2, Theme = "Disco" }, cb.Invoke)));
			// The row id follows the Ids inserted: 2 after Id 2, then 4 after the batch of 3 and
			// 4.
			Assert.Equal(2, db.LastInsertRowId());
			Assert.Equal(2, Wait<int>(cb => db.InsertAll(new List<Coin> { new Coin { Id = 3, Theme = "Ice" }, new Coin { Id = 4, Theme = "Lava" } }, cb.Invoke)));
			Assert.Equal(4, db.LastInsertRowId());
			Assert.Equal(1, Wait<int>(cb => db.InsertOrReplace(new Coin { Id = 1, Theme = "Gold" }, cb.Invoke)));
			Assert.Equal(1, Wait<int>(cb => db.Update(new Coin { Id = 2, Theme = "Neon" }, cb.Invoke)));
			Assert.Equal(2, Wait<int>(cb => db.UpdateAll(new List<object> { new Coin { Id = 3, Theme = "Fire" }, new Coin { Id = 4, Theme = "Fire" } }, cb.Invoke)));
			// Rows come back as Id 1 replaced by Gold, 2 updated to Neon, and 3 and 4 set to Fire.
			Assert.Equal(new[] { "Gold", "Neon", "Fire", "Fire" }, Themes(Wait<List<Coin>>(cb => db.SelectTable<Coin>(cb.Invoke))));
			Assert.Equal(new[] { 3, 4 }, Wait<List<Coin>>(cb => db.Select<Coin>("SELECT * FROM Coin WHERE Theme = ?", cb.Invoke, "Fire")).ConvertAll(c => c.Id));
			// Scalar results come back as text, so the count is the string 2, not a number.
			Assert.Equal("2", Wait<object>(cb => db.ExecuteScalar("SELECT COUNT(*) FROM Coin WHERE Theme = ?", cb.Invoke, "Fire")));
			// Ids above 2 are 3 and 4, so two rows turn to Ash; Ids above 1 then give Neon, Ash,
			// Ash.
			Assert.Equal(2, Wait<int>(cb => db.ExecuteNonQuery("UPDATE Coin SET Theme = ? WHERE Id > ?", cb.Invoke, "Ash", 2)));
			Assert.Equal(new[] { "Neon", "Ash", "Ash" }, Themes(Wait<List<Coin>>(cb => db.ExecuteQuery<Coin>("SELECT * FROM Coin WHERE Id > ?", cb.Invoke, 1))));
			// Deleting Id 1, then 2 and 3, leaves only Id 4 for DeleteAll to remove.
			Assert.Equal(1, Wait<int>(cb => db.Delete(new Coin { Id = 1 }, cb.Invoke)));
			Assert.Equal(2, Wait<int>(cb => db.Delete(new List<object> { new Coin { Id = 2 }, new Coin { Id = 3 } }, cb.Invoke)));
			Assert.Equal(1, Wait<int>(cb => db.DeleteAll<Coin>(cb.Invoke)));
			Assert.Equal("0", db.ExecuteScalarSync("SELECT COUNT(*) FROM Coin"));
			Wait<int>(cb => db.DropTable<Coin>(() => cb(0)));
			Assert.False(db.TableExist("Coin"));
		});

		[Fact]
		public void StoreErrorsAreLoggedAndGiveEmptyOrZero() => Isolated.Run(() =>
		{
			Play.NewDevice();
			// Console output is captured because the errors are checked in the logged text; the
			// original writer is put back before those checks.
			TextWriter console = Console.Out;
			StringWriter log = new StringWriter();
			Console.SetOut(log);
			Tallador db = Tallador.Instance;
			// No table exists yet, so each call fails: the insert gives 0, selects give empty
			// lists and a misspelt statement's scalar gives null.
			Assert.Equal(0, Wait<int>(cb => db.Insert(new Coin { Id = 1, Theme = "Snow" }, cb.Invoke)));
			Assert.Empty(Wait<List<Coin>>(cb => db.Select<Coin>("SELECT * FROM Coin", cb.Invoke)));
			Assert.Empty(db.SelectTableSync<Coin>());
			Assert.Null(db.ExecuteScalarSync("SELEC 1"));
			Assert.Equal(0, Wait<int>(cb => db.ExecuteNonQuery("DELETE FROM Coin", cb.Invoke)));
			Console.SetOut(console);
			Assert.Contains("Error: [DB] DB Exception - no such table: Coin", log.ToString());
			Assert.Contains("Error: [DB] DB Exception - near \"SELEC\": syntax error", log.ToString());
			// The typed columns CreateTable makes refuse a value of another type.
			Wait<int>(cb => db.CreateTable<Gem>(() => cb(0)));
			// Inserting text into Carats changes 0 rows and leaves Gem empty.
			Assert.Equal(0, Wait<int>(cb => db.ExecuteNonQuery("INSERT INTO Gem VALUES (?, ?, ?)", cb.Invoke, 1, "Ruby", "heavy")));
			Assert.Empty(db.SelectTableSync<Gem>());
		});

		/// <summary>
		/// Writes a plain SQLite file with Coin and Gem tables; a null theme leaves Coin empty, and
		/// disposing the connection closes the file before the wrapper opens it.
		/// </summary>
		static void MakeDb(string path, string theme, string gem)
		{
			Directory.CreateDirectory(Path.GetDirectoryName(path));
			using SQLiteConnection c = new SQLiteConnection(path);
			c.CreateTable<Coin>();
			c.CreateTable<Gem>();
			if (theme != null)
				c.Insert(new Coin { Id = 1, Theme = theme });
			c.Insert(new Gem { Id = 1, Name = gem });
		}

		/// <summary>
		/// The device copy holds Coin Snow and Gem Old, the bundled copy an empty Coin and Gem New;
		/// the instance is fetched last, once files, settings and stored version are in place.
		/// </summary>
		static Tallador Upgrade(int storedVersion)
		{
			TalladorSettings s = TalladorSettings.Instance;
			s.dbName = "game.db";
			s.dbVersion = 3;
			s.dbObjects = new[] { "Coin", "Gem" };
			// Gem's old rows clash with the bundled ones, so only its copy fails.
			s.dbObjectsToKeepOnUpgrade = new[] { "Tests.Gem, Tests", "Tests.Coin, Tests" };
			MakeDb(Application.persistentDataPath + "/game.db", "Snow", "Old");
			MakeDb(Application.dataPath + "/assets/game.db", null, "New");
			TalladorPrefs.DatabaseVersion = storedVersion;
			return Tallador.Instance;
		}

		[Fact]
		public void UpgradeTakesTheBundledDatabaseAndKeepsListedTables() => Isolated.Run(() =>
		{
			Play.NewDevice();
			Tallador db = Upgrade(2);
			// Stored version 2 is below 3, so the bundled database is taken: Coin keeps Snow, Gem
			// has the bundled New, both versions become 3 and no upgradedDb file is left.
			Assert.Equal(new[] { "Snow" }, Themes(db.SelectTableSync<Coin>()));
			Assert.Equal("New", db.SelectTableSync<Gem>()[0].Name);
			Assert.Equal(3, TalladorPrefs.DatabaseVersion);
			Assert.Equal(3, TalladorPrefs.GetDbObjectVersion("Gem"));
			Assert.False(File.Exists(Application.persistentDataPath + "/upgradedDb"));
		});

		[Fact]
		public void UpgradeWithEqualVersionLeavesTheDatabaseAlone() => Isolated.Run(() =>
		{
			Play.NewDevice();
			Tallador db = Upgrade(3);
			// Equal versions skip the upgrade: the device's Old gem stays and Gem's object version
			// is never set, reading 0.
			Assert.Equal("Old", db.SelectTableSync<Gem>()[0].Name);
			Assert.Equal(0, TalladorPrefs.GetDbObjectVersion("Gem"));
		});

		[Fact]
		public void CreateDatabaseMakesTablesAndRestoreDefaultsRefillsThem() => Isolated.Run(() =>
		{
			Play.NewDevice();
			string dir = Application.dataPath + "/DBObjects/";
			Directory.CreateDirectory(dir);
			// Each table comes from a pair of files named by the type's assembly-qualified name,
			// an empty .cs and a .csv of default rows; the quoted field keeps its comma.
			File.WriteAllText(dir + "Tests.Gem, Tests.cs", "");
			File.WriteAllText(dir + "Tests.Gem, Tests.csv", "Id,Name,Carats\n1,\"Ice, blue\",2\n2,Ruby,5\n");
			File.WriteAllText(dir + "Tests.Pearl, Tests.cs", "");
			File.WriteAllText(dir + "Tests.Pearl, Tests.csv", "Id,Weight,Round\n1,1.5,True\n");
			TalladorSettings s = TalladorSettings.Instance;
			s.dbObjectsFolderPathArray = new[] { "/DBObjects" };
			s.CreateDatabase();
			Tallador db = Tallador.Instance;
			Assert.Equal(new[] { "Id", "Name", "Carats" }, Wait<List<string>>(cb => db.TableColumns("Gem", cb.Invoke)));
			db.InsertSync(new Gem { Id = 9, Name = "Glass" });
			// Numbers are read with a point whatever the phone's language.
			CultureInfo culture = CultureInfo.CurrentCulture;
			// Under de-DE, parsing 1.5 by the current culture would give 15; the culture is
			// restored before the assertions.
			CultureInfo.CurrentCulture = new CultureInfo("de-DE");
			s.RestoreDefaults();
			CultureInfo.CurrentCulture = culture;
			// The Glass row added by hand is gone after the restore, leaving only the CSV rows.
			Assert.Equal(new[] { "Ice, blue", "Ruby" }, db.SelectTableSync<Gem>().ConvertAll(g => g.Name));
			Assert.Equal(1.5f, db.SelectTableSync<Pearl>()[0].Weight);
			Assert.True(db.SelectTableSync<Pearl>()[0].Round);
		});

		[Fact]
		public void CsvParsersSplitQuotedFieldsAndStopAtABadRow() => Isolated.Run(() =>
		{
			Play.NewDevice();
			List<Gem> got = null;
			// Doubled quotes inside a quoted field stand for one quote each; row 2 has two fields,
			// so parsing stops there and row 3 is never read.
			CSVParser.ParseCSV<Gem>("Id,Name,Carats\n1,\"Ice, \"\"blue\"\"\",2\n2,Ruby\n3,Opal,1\n", rows => got = rows);
			Assert.True(Play.Until(() => got != null));
			Assert.Equal(new[] { "Ice, \"blue\"" }, got.ConvertAll(g => g.Name));
			got = null;
			// A value that isn't a number stops parsing the same way, leaving only row 1.
			CSVParser.ParseCSV<Gem>("Id,Name,Carats\n1,Ice,2\n2,Ruby,heavy\n3,Opal,1\n", rows => got = rows);
			Assert.True(Play.Until(() => got != null));
			Assert.Equal(new[] { 2 }, got.ConvertAll(g => g.Carats));
			// The threadless parser is checked without running any frames.
			CSVParser.ParseCSVWithoutThread<Gem>("Id,Name,Carats\n1,Ice,2\n2,Ice\n", rows => got = rows);
			Assert.Equal(new[] { 2 }, got.ConvertAll(g => g.Carats));
		});
	}
}
