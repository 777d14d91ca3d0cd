/*
 * Holds the database configuration and, from it, builds tables and reloads default rows.
 * CreateDatabase and RestoreDefaults find .cs and .csv files in the configured folders under the
 * Unity data path, treating each file name as a type name resolved with Type.GetType. The types
 * are known only at run time, so the generic methods of DB and CSVParser are reached through
 * reflection. RestoreTable clears a table, parses the CSV synchronously and inserts the rows
 * through OnCsvParsedCallback. Each operation opens its own DB with dbName and dbVersion.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Linq;
using QUADETRA.QUADETRAUtils;
using QUADETRA.QUADETRALogger;


namespace QUADETRA.QUADETRATallador
{
    public class TalladorSettings : SettingsObject<TalladorSettings>
    {
        /// <summary>
        /// Tallador also reads dbName and dbVersion. Raising dbVersion above the version stored in
        /// TalladorPrefs makes Tallador upgrade the database.
        /// </summary>
        public string dbName = "DefaultDbName";
        public int dbVersion = 1;
        public string[] dbObjects;
        public string dbObjectsFolderPath = "Scripts/DBObjects";
        public string[] dbObjectsFolderPathArray = new string[0];
        /// <summary>
        /// Tallador passes this to DB.UpgradeDatabase together with dbObjects.
        /// </summary>
        public string[] dbObjectsToKeepOnUpgrade = new string[0];

        public void CreateDatabase()
        {
            if (dbObjectsFolderPathArray.Length == 0)
            {
                Logger.e(Logger.Type.DB, "Please add at least one database objects folder");
                return;
            }

            dbObjects = GetDatabaseObjectsClassNames();

            if (dbObjects.Length == 0)
            {
                Logger.e(Logger.Type.DB, "Database objects folder is empty and must contain at least 1 object in order to create the database");
                return;
            }

            Logger.v(Logger.Type.DB, "Creating database " + dbName + ", using the following objects:\n" + string.Join(", ", dbObjects));
            // The StreamingAssets folder under the data path is created if absent, before any
            // table is made.
            string streamingAssetsPath = UnityEngine.Application.dataPath + "/StreamingAssets";

            if (!Directory.Exists(streamingAssetsPath))
            {
                Directory.CreateDirectory(streamingAssetsPath);
            }
            // CreateTable throws when a name does not resolve to a type, and nothing here catches
            // it. The loop stops at that name, leaving the earlier tables created.
            foreach (var dbObject in dbObjects)
            {
                CreateTable(dbObject);
            }
        }


        // fetch the db objects classnames
        public string[] GetDatabaseObjectsClassNames()
        {
            List<string> files = new List<string>();
            foreach (string folderPath in dbObjectsFolderPathArray)
            {
                // folderPath is appended to dataPath with no separator, so each entry must begin
                // with a slash. Directory.GetFiles searches only the top level, so files in
                // subfolders are not found.
                string[] matches = Directory.GetFiles(UnityEngine.Application.dataPath + folderPath,
                                      "*.cs");

                foreach (var match in matches)
                {
                    // The file name without .cs becomes the class name, so each file must be named
                    // after the class it defines.
                    files.Add(Path.GetFileNameWithoutExtension(match));
                }
            }
            return files.ToArray();
        }


        /// <summary>
        /// Each CSV found replaces the contents of the table named by its file name.
        /// </summary>
        public void RestoreDefaults()
        {
            if (dbObjectsFolderPathArray.Length == 0)
            {
                return;
            }
            var defaultDataFiles = GetDefaultDataFiles();
            if (defaultDataFiles.Length == 0)
            {
                return;
            }
            foreach (string defaultDataFile in defaultDataFiles)
            {
                RestoreTable(defaultDataFile);
            }
        }


        // fetch the paths of the default data CSV files
        private string[] GetDefaultDataFiles()
        {
            List<string> files = new List<string>();
            foreach (string folderPath in dbObjectsFolderPathArray)
            {
                string[] matches = Directory.GetFiles(UnityEngine.Application.dataPath + folderPath,
                                      "*.csv");

                foreach (var match in matches)
                {
                    files.Add(match);
                }
            }
            return files.ToArray();
        }


        // gets the default db object data from CSV and restores it
        private void RestoreTable(string defaultDataFile)
        {
            // get filename as typename
            string CSVfilename = Path.GetFileNameWithoutExtension(defaultDataFile);

            // Any failure here, including a file name that does not resolve to a type, is logged
            // and skips only this table. RestoreDefaults then moves on to the next file.
            try // create objects of type and methods to invoke
            {
                DB db = new DB(dbName, dbVersion);
                Type objectType = Type.GetType(CSVfilename);
                Type dbType = typeof(DB);
                Type csvType = typeof(CSVParser);
                Type talladorSettingsType = typeof(TalladorSettings);

                // Clearing first means the table ends up holding only the rows from the CSV.
                MethodInfo dbDeleteAll = dbType.GetMethod("DeleteAll").MakeGenericMethod(objectType);
                dbDeleteAll.Invoke(db, null);

                string csvData = File.ReadAllText(defaultDataFile);
                MethodInfo onCSVParsedCallback = talladorSettingsType.GetMethod("OnCsvParsedCallback", BindingFlags.NonPublic | BindingFlags.Instance).MakeGenericMethod(objectType);
                MethodInfo createGenericDelegate = talladorSettingsType.GetMethod("CreateGenericDelegate", BindingFlags.NonPublic | BindingFlags.Instance).MakeGenericMethod(objectType);
                // The callback must be an OnCSVParsed<T> for the runtime type, which a MethodInfo
                // cannot become without Delegate.CreateDelegate. CreateGenericDelegate binds it to
                // this instance.
                Delegate onCSVParsedCallbackForObjectType = (Delegate)createGenericDelegate.Invoke(this, new object[] { onCSVParsedCallback });
                // The synchronous parser means the insert in the callback finishes before success
                // is logged. Exceptions thrown while parsing also reach the catch below.
                MethodInfo csvParseMethod = csvType.GetMethod("ParseCSVWithoutThread").MakeGenericMethod(objectType);
                csvParseMethod.Invoke(null, new object[] { csvData, onCSVParsedCallbackForObjectType });
            }
            catch (Exception e)
            {
                Logger.e(Logger.Type.DB, "Unable to restore " + CSVfilename + " data.\n" + e.Message);
                return;
            }

            Logger.v(Logger.Type.DB, "Restored " + CSVfilename + " data.");
        }


        private Delegate CreateGenericDelegate<T>(MethodInfo methodInfo)
        {
            // Because throwOnBindFailure is false, CreateDelegate returns null instead of throwing
            // when the signature does not match.
            return Delegate.CreateDelegate(typeof(CSVParser.OnCSVParsed<T>), this, methodInfo, false);
        }


        // called by the default data file parser. repopulate the default
        // db object data from csv to a new db object table
        private void OnCsvParsedCallback<T>(List<T> dbObjectList)
        {
            // A fresh DB is opened, and all parsed rows go in through one InsertAll call.
            DB db = new DB(dbName, dbVersion);
            db.InsertAll(dbObjectList.Cast<object>().ToList());
        }


        private void CreateTable(string databaseObjectClassName)
        {
            // Resolved as RestoreTable resolves the CSV names, so an assembly-qualified file name
            // reaches a class defined in another assembly.
            Type objectType = Type.GetType(databaseObjectClassName);
            MethodInfo createTableMethod = typeof(DB).GetMethod("CreateTable").MakeGenericMethod(objectType);
            createTableMethod.Invoke(new DB(dbName, dbVersion), new object[0]);
        }
    }
}
