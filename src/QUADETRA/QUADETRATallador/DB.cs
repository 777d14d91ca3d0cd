/*
 * Opens one SQLite database file in internal storage and runs every data operation against it. The
 * constructor chooses the file: it uses an existing internal copy, else moves a copy found on
 * external storage when write permission is granted, else copies the packaged asset and records
 * its version. Each data method takes dbLock, opens a connection through Connect, runs one call
 * and closes it through Disconnect. A SQLiteException is logged on the main thread through Loom,
 * and the caller gets an empty list, zero or null instead. UpgradeDatabase builds a fresh temp
 * database, copies selected tables into it, copies it over the live file, then stores the new
 * versions in TalladorPrefs.
 */
using System.Collections.Generic;
using SQLite4Unity3d;
using UnityEngine;
using System;
using System.Reflection;
using System.Linq;
using SQLite = SQLite4Unity3d.SQLite3;
using System.IO;
using QUADETRA.QUADETRAUtils;
using QUADETRA.QUADETRALogger;
using QUADETRA.QUADETRALoom;
using Logger = QUADETRA.QUADETRALogger.Logger;

namespace QUADETRA.QUADETRATallador
{
	public class DB
	{
		/// <summary>
		/// Field initializers run before the constructor body, so InitDatabase can already use both
		/// paths; every file this class reads, writes or deletes during upgrades lives under
		/// internalStoragePath.
		/// </summary>
		private readonly string internalStoragePath = Utils.InternalPath;
		private readonly string externalStoragePath = Utils.ExternalPath;

		/// <summary>
		/// Name of the temp file that an upgrade fills and then deletes; CopyDbFromStreamingAssets
		/// overwrites any file left from an earlier upgrade.
		/// </summary>
		private const string UPGRADED_DB_NAME = "upgradedDb";

		/// <summary>
		/// Null between operations. Connect opens it on dbPath when it is null, Disconnect closes
		/// it and sets it back to null, and ConnectToUpgradedTempDatabase points it at the temp
		/// file for one insert.
		/// </summary>
		private SQLiteConnection db;
		/// <summary>
		/// Serializes the data methods of this instance only; a second DB object on the same file
		/// uses its own lock.
		/// </summary>
		private object dbLock = new object();

		private string databaseName;
		private string dbPath;
		/// <summary>
		/// Set only by Insert, InsertAll and InsertOrReplace, and shared by every caller of this
		/// instance, so LastInsertRowId reports whichever of them ran last.
		/// </summary>
		private System.Int64 lastInsertRowId;

		/// <summary>
		/// Rejects a null or empty name before touching any file; every branch of InitDatabase
		/// returns the internal path, so dbPath never points at external storage.
		/// </summary>
		public DB(string databaseName, int databaseVersion)
		{
			if(string.IsNullOrEmpty(databaseName))
			{
				Logger.e(Logger.Type.DB, "Database name is null or empty");
				throw SQLiteException.New(SQLite3.Result.Error, "Database name is null or empty");
			}

			this.databaseName = databaseName;

			this.dbPath = InitDatabase(databaseName, databaseVersion);
		}

		/// <summary>
		/// The version is written only when the database is copied from the assets. A file already
		/// in internal storage, or one moved from external storage, keeps whatever version
		/// TalladorPrefs already holds.
		/// </summary>
		private string InitDatabase(string databaseName, int databaseVersion)
		{
			string internalDbPath = Path.Combine(internalStoragePath, databaseName);

			if(File.Exists(internalDbPath))
			{
				return internalDbPath;
			}

			// Without this permission, a database on external storage is ignored and a fresh asset
			// copy is used instead.
			if(Permissions.IsPermissionGranted("android.permission.WRITE_EXTERNAL_STORAGE"))
			{
				string externalDbPath = Path.Combine(externalStoragePath, databaseName);

				if(File.Exists(externalDbPath))
				{
					// File.Move throws if the destination exists; the internal file was just
					// checked and found missing.
					MoveDatabaseFromExternalStorageToInternalStorage(databaseName);
					return internalDbPath;
				}
			}

			Logger.v(Logger.Type.DB, "Database is not located in needed path");

			CopyDbFromStreamingAssets(databaseName, databaseName);
			UpdateDbVersion(databaseVersion);

			Logger.v(Logger.Type.DB, "Database written");

			return internalDbPath;
		}

		private void MoveDatabaseFromExternalStorageToInternalStorage(string databaseName)
		{
			string externalDbPath = Path.Combine(externalStoragePath, databaseName);
			if(!File.Exists(externalDbPath))
			{
				return;
			}

			string internalDbPath = Path.Combine(internalStoragePath, databaseName);
			File.Move(externalDbPath, internalDbPath);
		}

		/// <summary>
		/// The order matters: the temp file must exist before rows are copied into it, and the
		/// versions are stored only after the live file is replaced, so a step that throws leaves
		/// the old versions in place. Rows are read through dbPath, so dbName is expected to be
		/// this instance's database name.
		/// </summary>
		public void UpgradeDatabase(string dbName, int newDbVersion, string[] dbObjects, string[] dbObjectsToKeep)
		{
			Logger.v(Logger.Type.DB, "Upgrading database to version " + newDbVersion);

			CopyDbFromStreamingAssets(dbName, UPGRADED_DB_NAME);
			CopyDataBetweenDbs(dbObjectsToKeep);
			CopyDb(UPGRADED_DB_NAME, dbName);
			DeleteDb(UPGRADED_DB_NAME);

			UpdateDbVersion(newDbVersion);
			UpdateDbObjectsVersion(dbObjects, newDbVersion);
		}

		/// <summary>
		/// Reads the packaged file through an Android jar URL and spins the calling thread until
		/// the download is done. For example, a start at 5000 ms throws once the clock passes 8000
		/// ms. The destination file is overwritten.
		/// </summary>
		private void CopyDbFromStreamingAssets(string sourceDbName, string destDbName)
		{
			Logger.v(Logger.Type.DB, "Copying new database");

			string internalDbPath = Path.Combine(internalStoragePath, destDbName);

			//copy streaming asset to internal storage
			using WWW loadDb = new WWW("jar:file://" + Application.dataPath + "!/assets/" + sourceDbName);
			float start = Time.realtimeSinceStartup * 1000;
			float timeout = 3000; //3 secs
			while(!loadDb.isDone)
			{
				if((Time.realtimeSinceStartup * 1000) - start  > timeout)
				{
					throw SQLiteException.New(SQLite3.Result.Error, "Unable to load database, timed out - \n" + loadDb.error);
				}
			}
			File.WriteAllBytes(internalDbPath, loadDb.bytes);
		}

		private void CopyDataBetweenDbs(string[] dbObjectsToKeep)
		{
			Logger.v(Logger.Type.DB, "Copying data between databases");

			// Each entry must be a type name that Type.GetType can resolve; an unknown name gives
			// null, MakeGenericMethod then throws, and that table is logged and skipped.
			foreach(string dbObject in dbObjectsToKeep)
			{
				try
				{
					Type refTableClass = Type.GetType(dbObject);
					Type refDbClass = this.GetType();
					System.Reflection.MethodInfo refSelectTable = refDbClass.GetMethod("SelectTable").MakeGenericMethod(refTableClass);
					// Runs before the temp connection is opened, so db is null and Connect reads
					// the live database.
					object tables = refSelectTable.Invoke(this, null);
					System.Reflection.MethodInfo refToObjectList = refDbClass.GetMethod("CastGenericListToObjectList", BindingFlags.NonPublic | BindingFlags.Instance).MakeGenericMethod(refTableClass);
					List<object> castedObjects = (List<object>)refToObjectList.Invoke(this, new object[]{tables});

					// Points db at the temp file before InsertAll. InsertAll's Connect sees a
					// non-null db and reuses it, and its Disconnect resets db to null, also when the
					// insert fails, so the next table again reads the old database.
					ConnectToUpgradedTempDatabase();
					System.Reflection.MethodInfo refInsertAll = refDbClass.GetMethod("InsertAll");
					refInsertAll.Invoke(this, new object[]{castedObjects});
				}
				catch(Exception ex)
				{
					Logger.v(Logger.Type.DB, "Unable to copy " + dbObject + " data.\n" + ex.Message);
				}
			}
		}

		/// <summary>
		/// InsertAll takes List&lt;object&gt;, and reflection yields the rows only as a
		/// List&lt;T&gt; boxed in object, so this generic step converts them. For example, a
		/// List&lt;Item&gt; of 3 rows becomes a List&lt;object&gt; holding the same 3 references.
		/// </summary>
		private List<object> CastGenericListToObjectList<T>(List<T> list)
		{
			return list.Cast<object>().ToList<object>();
		}


		/// <summary>
		/// Disconnect first so that any open connection is closed rather than dropped. The Create
		/// flag makes an empty file if the temp file is missing.
		/// </summary>
		private void ConnectToUpgradedTempDatabase()
		{
			string internalDbPath = Path.Combine(internalStoragePath, UPGRADED_DB_NAME);
			Disconnect();
			db = new SQLiteConnection(internalDbPath, SQLiteOpenFlags.ReadWrite | SQLiteOpenFlags.Create, false);
			db.BusyTimeout = TimeSpan.FromMilliseconds(1000);
		}

		private void CopyDb(string sourceDbName, string destDbName)
		{
			Logger.v(Logger.Type.DB, "Copying database " + sourceDbName + " to " + destDbName);

			string srcPath = Path.Combine(internalStoragePath, sourceDbName);
			string dstPath = Path.Combine(internalStoragePath, destDbName);

			// Overwrite is true, so the live file is replaced by the upgraded one.
			File.Copy(srcPath, dstPath, true);
		}

		private void DeleteDb(string dbName)
		{
			Logger.v(Logger.Type.DB, "Deleting database " + dbName);

			string dbPath = Path.Combine(internalStoragePath, dbName);
			File.Delete(dbPath);
		}

		/// <summary>
		/// Records the number only; the schema of the file is not touched here.
		/// </summary>
		private void UpdateDbVersion(int newDbVersion)
		{
			Logger.v(Logger.Type.DB, "Updating database version to " + newDbVersion);

			TalladorPrefs.DatabaseVersion = newDbVersion;
		}

		private void UpdateDbObjectsVersion(string[] dbObjects, int newVersion)
		{
			foreach(string dbObject in dbObjects)
			{
				TalladorPrefs.SetDbObjectVersion(dbObject, newVersion);
			}
		}

		public string DatabaseName()
		{
			return this.databaseName;
		}

		public long LastInsertRowId()
		{
			return this.lastInsertRowId;
		}

		/// <summary>
		/// ExecuteScalar returns null both when no row matches and when the query fails, so a
		/// failed query reads as "no such table".
		/// </summary>
		public bool TableExist(string tableName)
		{
			string query = "SELECT name FROM sqlite_master WHERE type='table' AND name=?";
			object name = ExecuteScalar(query, tableName);
			return name != null;
		}

		/// <summary>
		/// Returns an empty list for an unknown table or on a SQLite error.
		/// </summary>
		public List<string> TableColumns(string table)
		{
			lock(dbLock)
			{
				List<string> columns = new List<string>();
				try
				{
					Connect();
					List<SQLiteConnection.ColumnInfo> tableInfo = db.GetTableInfo(table);
					Disconnect();

					foreach(var column in tableInfo)
					{
						columns.Add(column.Name);
					}
				}
				catch(SQLiteException ex)
				{
					// The log call runs on the main thread through Loom, whatever thread ran the
					// query.
					Loom.DispatchToMainThread(delegate
						{
							Logger.e(Logger.Type.DB, "DB Exception - " + ex.Message);
						});
				}
				return columns;
			}
		}
		public int Insert(object obj)
		{
			lock(dbLock)
			{
				int numOfInsertedRows = 0;
				try
				{
					Connect();
					numOfInsertedRows = db.Insert(obj);
					// The row id belongs to the open connection, so it has to be read before
					// Disconnect closes the handle.
					lastInsertRowId = SQLite.LastInsertRowid(db.Handle);
					Disconnect();
				}
				catch(SQLiteException ex)
				{
					Loom.DispatchToMainThread(delegate
						{
							Logger.e(Logger.Type.DB, "DB Exception - " + ex.Message);
						});
				}
				return numOfInsertedRows;
			}
		}

		public int InsertAll(List<object> objs)
		{
			lock(dbLock)
			{
				int numOfInsertedRows = 0;
				try
				{
					Connect();
					numOfInsertedRows = db.InsertAll(objs);
					// With an empty list nothing is inserted on this fresh connection, so SQLite
					// reports 0 and lastInsertRowId becomes 0.
					lastInsertRowId = SQLite.LastInsertRowid(db.Handle);
					Disconnect();
				}
				catch(SQLiteException ex)
				{
					Disconnect();
					Loom.DispatchToMainThread(delegate
						{
							Logger.e(Logger.Type.DB, "DB Exception - " + ex.Message);
						});
				}
				return numOfInsertedRows;
			}
		}

		public int InsertOrReplace(object obj)
		{
			lock(dbLock)
			{
				int numOfAffectedRows = 0;
				try
				{
					Connect();
					numOfAffectedRows = db.InsertOrReplace(obj);
					lastInsertRowId = SQLite.LastInsertRowid(db.Handle);
					Disconnect();
				}
				catch(SQLiteException ex)
				{
					Loom.DispatchToMainThread(delegate
						{
							Logger.e(Logger.Type.DB, "DB Exception - " + ex.Message);
						});
				}
				return numOfAffectedRows;
			}
		}

		/// <summary>
		/// Placeholders written as ? in query are bound from args in order, and result columns are
		/// mapped onto the properties of T.
		/// </summary>
		public List<T> Select<T>(string query, params object[] args) where T : new()
		{
			lock(dbLock)
			{
				List<T> selectedObjects = new List<T>();
				try
				{
					Connect();
					selectedObjects = db.Query<T>(query, args);
					Disconnect();
				}
				catch(SQLiteException ex)
				{
					Loom.DispatchToMainThread(delegate
						{
							Logger.e(Logger.Type.DB, "DB Exception - " + ex.Message);
						});
				}
				return selectedObjects;
			}
		}

		public List<T> SelectTable<T>() where T : new()
		{
			lock(dbLock)
			{
				List<T> selectedObjects = new List<T>();
				try
				{
					Connect();
					// The table name comes from the connection's mapping of T, so T needs no
					// hand-written SQL.
					TableMapping table = db.GetMapping(typeof(T));
					selectedObjects = db.Query<T>("SELECT * from " + table.TableName);
					Disconnect();
				}
				catch(SQLiteException ex)
				{
					Loom.DispatchToMainThread(delegate
						{
							Logger.e(Logger.Type.DB, "DB Exception - " + ex.Message);
						});
				}
				return selectedObjects;
			}
		}

		public int Update(object obj)
		{
			lock(dbLock)
			{
				int numOfAffectedRows = 0;
				try
				{
					Connect();
					// Rows are matched by primary key; the result is 0 when no row matches or the
					// call fails.
					numOfAffectedRows = db.Update(obj);
					Disconnect();
				}
				catch(SQLiteException ex)
				{
					Loom.DispatchToMainThread(delegate
						{
							Logger.e(Logger.Type.DB, "DB Exception - " + ex.Message);
						});
				}
				return numOfAffectedRows;
			}
		}

		public int UpdateAll(List<object> objs)
		{
			lock(dbLock)
			{
				int numOfAffectedRows = 0;
				try
				{
					Connect();
					numOfAffectedRows = db.UpdateAll(objs);
					Disconnect();
				}
				catch(SQLiteException ex)
				{
					Loom.DispatchToMainThread(delegate
						{
							Logger.e(Logger.Type.DB, "DB Exception - " + ex.Message);
						});
				}
				return numOfAffectedRows;
			}
		}

		public int Delete(object obj)
		{
			lock(dbLock)
			{
				int numOfDeletedRows = 0;
				try
				{
					Connect();
					numOfDeletedRows = db.Delete(obj);
					Disconnect();
				}
				catch(SQLiteException ex)
				{
					Loom.DispatchToMainThread(delegate
						{
							Logger.e(Logger.Type.DB, "DB Exception - " + ex.Message);
						});
				}
				return numOfDeletedRows;
			}
		}

		/// <summary>
		/// Each object goes through its own locked Delete and its own connection, with no shared
		/// transaction. For example, for 3 objects of which 2 exist, 2 is returned; a failing
		/// object adds 0 and the loop continues.
		/// </summary>
		public int Delete(List<object> objs)
		{
			int numOfDeletedRows = 0;
			foreach(object obj in objs)
			{
				numOfDeletedRows += Delete(obj);
			}
			return numOfDeletedRows;
		}

		public int DeleteAll<T>()
		{
			lock(dbLock)
			{
				int numOfDeletedObjects = 0;
				try
				{
					Connect();
					numOfDeletedObjects = db.DeleteAll<T>();
					Disconnect();
				}
				catch(SQLiteException ex)
				{
					Loom.DispatchToMainThread(delegate
						{
							Logger.e(Logger.Type.DB, "DB Exception - " + ex.Message);
						});
				}
				return numOfDeletedObjects;
			}
		}

		public List<T> ExecuteQuery<T>(string query, params object[] args)
		{
			lock(dbLock)
			{
				List<T> selectedObjects = new List<T>();
				try
				{
					Connect();
					SQLiteCommand refSQLiteCommand = db.CreateCommand(query, args);
					selectedObjects = refSQLiteCommand.ExecuteQuery<T>();
					Disconnect();
				}
				catch(SQLiteException ex)
				{
					Loom.DispatchToMainThread(delegate
						{
							Logger.e(Logger.Type.DB, "DB Exception - " + ex.Message);
						});
				}
				return selectedObjects;
			}
		}

		public int ExecuteNonQuery(string query, params object[] args)
		{
			lock(dbLock)
			{
				int numOfAffectedRows = 0;
				try
				{
					Connect();
					// Runs inside a transaction, which rolls back if the command throws.
					db.RunInTransaction(() =>
						{
							SQLiteCommand refSQLiteCommand = db.CreateCommand(query, args);
							numOfAffectedRows = refSQLiteCommand.ExecuteNonQuery();
						});
					Disconnect();
				}
				catch(SQLiteException ex)
				{
					Loom.DispatchToMainThread(delegate
						{
							Logger.e(Logger.Type.DB, "DB Exception - " + ex.Message);
						});
					// A count set inside the transaction before a rollback would overstate the
					// result, so it is reset to 0.
					numOfAffectedRows = 0;
				}
				return numOfAffectedRows;
			}
		}

		public object ExecuteScalar(string query, params object[] args)
		{
			lock(dbLock)
			{
				object returnedObject = null;
				try
				{
					Connect();
					SQLiteCommand refSQLiteCommand = db.CreateCommand(query, args);
					// The value is read as a string, so numbers come back as text: a COUNT(*) of 5
					// returns "5". The result is null when no row is returned or the query fails.
					returnedObject = refSQLiteCommand.ExecuteScalar<string>();
					Disconnect();
				}
				catch(SQLiteException ex)
				{
					Loom.DispatchToMainThread(delegate
						{
							Logger.e(Logger.Type.DB, "DB Exception - " + ex.Message);
						});
				}
				return returnedObject;
			}
		}

		/// <summary>
		/// IF NOT EXISTS makes this a no-op for an existing table, so columns added to T later are
		/// not added to it. A T without properties throws ArgumentOutOfRangeException from the
		/// query builder, which this catch does not handle.
		/// </summary>
		public void CreateTable<T>()
		{
			lock(dbLock)
			{
				try
				{
					Connect();
					db.RunInTransaction(() =>
						{
							string createTableCommand = GenerateCreateTableQueryString<T>();
							SQLiteCommand refSQLiteCommand = db.CreateCommand(createTableCommand);
							refSQLiteCommand.ExecuteNonQuery();
							Logger.v(Logger.Type.DB, "Table '" + typeof(T).Name + "' created");
						});
					Disconnect();
				}
				catch(SQLiteException ex)
				{
					Loom.DispatchToMainThread(delegate
						{
							Logger.e(Logger.Type.DB, "DB Exception - " + ex.Message);
						});
				}
			}
		}

		public void DropTable<T>()
		{
			lock(dbLock)
			{
				try
				{
					Connect();
					db.DropTable<T>();
					Disconnect();
				}
				catch(SQLiteException ex)
				{
					Loom.DispatchToMainThread(delegate
						{
							Logger.e(Logger.Type.DB, "DB Exception - " + ex.Message);
						});
				}
			}
		}

		/// <summary>
		/// A connection still open from an earlier call, including one that threw before its
		/// Disconnect, is reused rather than reopened.
		/// </summary>
		private void Connect()
		{
			if(db == null)
			{
				db = new SQLiteConnection(dbPath, SQLiteOpenFlags.ReadWrite | SQLiteOpenFlags.Create, false);
				db.BusyTimeout = TimeSpan.FromMilliseconds(1000);
			}
		}

		private void Disconnect()
		{
			if(db != null)
			{
				db.Close();
				db = null;
			}
		}

		/// <summary>
		/// For example, Item { [PrimaryKey] int Id; string Name } becomes CREATE TABLE IF NOT
		/// EXISTS Item(Id integer CHECK(typeof(Id) = 'integer' or typeof(Id) = 'null') PRIMARY
		/// KEY,Name text CHECK(typeof(Name) = 'text' or typeof(Name) = 'null') DEFAULT null).
		/// </summary>
		private string GenerateCreateTableQueryString<T>()
		{
			List<TableColumn> tableColumns = new List<TableColumn>();
			// Public and non-public instance properties all become columns; static properties are
			// left out.
			PropertyInfo[] properties = typeof(T).GetProperties(BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Public);

			foreach(var property in properties)
			{
				TableColumn column = new TableColumn(property);
				tableColumns.Add(column);
			}

			//CREATE TABLE IF NOT EXISTS modelName(columnName COLUMN_CHECK CONSTRAINT, ...);
			string queryString = "CREATE TABLE IF NOT EXISTS " + typeof(T).Name + "(";
			TableColumn lastColumn = tableColumns[tableColumns.Count-1];
			foreach(TableColumn column in tableColumns)
			{
				string col = column.fieldName;
				string colType = column.fieldDataType;
				queryString += string.Format("{0} {1} CHECK(typeof({2}) = '{3}' or typeof({4}) = 'null')", col, colType, col, colType, col);

				string colAttribute = column.fieldAttribute;
				// Only properties marked with PrimaryKeyAttribute get PRIMARY KEY; every other
				// column defaults to null.
				queryString += !string.IsNullOrEmpty(colAttribute) && colAttribute == TableColumn.ATTRIBUTE_PRIMARY_KEY ? " PRIMARY KEY" : " DEFAULT null";

				// TableColumn does not override Equals, so this compares references: each column
				// is a distinct object, and only the last one gets no trailing comma.
				if(!column.Equals(lastColumn))
				{
					queryString += ",";
				}
			}
			queryString += ")";

			return queryString;
		}
	}
}
