/*
 * Gives the app one shared database object and forwards each operation to a DB instance, mostly
 * off the main thread. Most methods start the DB call through Loom.StartSingleThread and, when a
 * callback is given, dispatch the result to the main thread. The methods named Sync and the plain
 * accessors call the DB directly on the caller's thread. The first access to Instance builds the
 * DB from TalladorSettings and upgrades it when the configured version is above the one stored in
 * TalladorPrefs. The async methods can return before the work is done, so a call that depends on
 * another's result belongs in that call's callback.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using QUADETRA.QUADETRALoom;
using QUADETRA.QUADETRALogger;
using QUADETRA.QUADETRAUtils;

namespace QUADETRA.QUADETRATallador
{
    public class Tallador
    {
        /// <summary>
        /// Callback delegate types
        /// </summary>
        public delegate void CreateTableCallback();
        /// <summary>
        /// Each of these delegates receives what the matching DB call returned, and it is invoked
        /// on the main thread. The int parameters carry row counts as DB reports them.
        /// </summary>
        public delegate void DeleteCallback(int numOfDeletedRows);
        public delegate void DropTableCallback();
        public delegate void InsertCallback(int numOfAffectedRows);
        public delegate void NonQueryCallback(int numOfAffectedRows);
        public delegate void QueryCallback<T>(List<T> rows);
        public delegate void ScalarCallback(object obj);
        public delegate void SelectCallback<T>(List<T> rows);
        public delegate void TableColumnsCallback(List<string> tableColumns);
        public delegate void UpdateCallback(int numOfModifiedRows);

        /// <summary>
        /// DB instances
        /// </summary>
        private DB db;
        /// <summary>
        /// Created lazily by Instance and never reassigned afterwards, so the settings read in the
        /// constructor hold for the rest of the run.
        /// </summary>
        private static Tallador instance;

        /// <summary>
        /// The constructor is private, so Instance is the only way to get an object. It opens a DB
        /// for the configured name and version before deciding on an upgrade.
        /// </summary>
        private Tallador()
        {
            TalladorSettings settings = SettingsObject<TalladorSettings>.Instance;
            string dbName = settings.dbName;
            int currDbVer = settings.dbVersion;
            db = new DB(dbName, currDbVer);

            // Example: with dbVersion 2 and a stored version of 1, UpgradeDatabase runs. On a
            // first run the stored value defaults to 0, so any dbVersion of 1 or more triggers it
            // too. If the stored version is equal or higher, nothing is upgraded.
            if (currDbVer > TalladorPrefs.DatabaseVersion)
            {
                UnityEngine.Debug.Log("dbVersion: " + currDbVer + " TalladorPrefs.DatabaseVersion: " + TalladorPrefs.DatabaseVersion);
                db.UpgradeDatabase(dbName, currDbVer, settings.dbObjects, settings.dbObjectsToKeepOnUpgrade);
            }
        }

        /// <summary>
        /// Guards only the creation of the instance; once it is set, readers never take the lock.
        /// </summary>
        private static object TalladorLock = new object();
        public static Tallador Instance
        {
            get
            {
                // This is a double check. The outer test avoids locking on every access, and the
                // inner one stops two threads that both saw null from each building an instance.
                if (instance == null)
                {
                    lock (TalladorLock)
                    {
                        if (instance == null)
                        {
                            instance = new Tallador();
                        }
                    }
                }
                return instance;
            }
        }

        public string DatabaseName()
        {
            return db.DatabaseName();
        }

        public long LastInsertRowId()
        {
            return db.LastInsertRowId();
        }

        public bool TableExist(string tableName)
        {
            return db.TableExist(tableName);
        }

        /// <summary>
        /// The callback is invoked without a null check, unlike in the other async methods, so a
        /// callback must be passed.
        /// </summary>
        public void TableColumns(string table, TableColumnsCallback callback)
        {
            Loom.StartSingleThread(() =>
            {
                var result = db.TableColumns(table);
                Loom.DispatchToMainThread(() =>
                {
                    callback(result);
                });
            }, ThreadPriority.Normal, true);
        }

        /// <summary>
        /// The callback is optional. Without it the insert still runs and only the row count is
        /// dropped.
        /// </summary>
        public void Insert(object obj, InsertCallback callback = null)
        {
            Loom.StartSingleThread(() =>
            {
                var numOfAffectedRows = db.Insert(obj);
                if (callback != null)
                {
                    Loom.DispatchToMainThread(() =>
                    {
                        callback(numOfAffectedRows);
                    });
                }
            }, ThreadPriority.Normal, true);
        }

        /// <summary>
        /// Runs on the caller's thread, and the callback is called before this method returns.
        /// </summary>
        public void InsertSync(object obj, InsertCallback callback = null)
        {
            var numOfAffectedRows = db.Insert(obj);
            if (callback != null)
            {
                callback(numOfAffectedRows);
            }
        }

        /// <summary>
        /// The list is converted to List&lt;object&gt; inside the worker delegate, not here. It
        /// should therefore stay unchanged until the callback runs.
        /// </summary>
        public void InsertAll<T>(List<T> objs, InsertCallback callback = null)
        {
            Loom.StartSingleThread(() =>
            {
                var numOfAffectedRows = db.InsertAll(objs.Cast<object>().ToList());
                if (callback != null)
                {
                    Loom.DispatchToMainThread(() =>
                    {
                        callback(numOfAffectedRows);
                    });
                }
            }, ThreadPriority.Normal, true);
        }

        /// <summary>
        /// Follows the same threading and callback pattern as Insert, calling DB.InsertOrReplace.
        /// </summary>
        public void InsertOrReplace(object obj, InsertCallback callback = null)
        {
            Loom.StartSingleThread(() =>
            {
                var numOfAffectedRows = db.InsertOrReplace(obj);
                if (callback != null)
                {
                    Loom.DispatchToMainThread(() =>
                    {
                        callback(numOfAffectedRows);
                    });
                }
            }, ThreadPriority.Normal, true);
        }

        /// <summary>
        /// query and args go to DB.Select unchanged. The resulting rows reach the callback on the
        /// main thread; with no callback the query still runs and its result is discarded.
        /// </summary>
        public void Select<T>(String query, SelectCallback<T> callback, params object[] args) where T : new()
        {
            Loom.StartSingleThread(() =>
            {
                var rows = db.Select<T>(query, args);
                if (callback != null)
                {
                    Loom.DispatchToMainThread(() =>
                    {
                        callback(rows);
                    });
                }
            }, ThreadPriority.Normal, true);
        }

        /// <summary>
        /// Reads the whole table for T on the worker thread and returns the rows through the
        /// callback.
        /// </summary>
        public void SelectTable<T>(SelectCallback<T> callback) where T : new()
        {
            Loom.StartSingleThread(() =>
            {
                var rows = db.SelectTable<T>();
                if (callback != null)
                {
                    Loom.DispatchToMainThread(() =>
                    {
                        callback(rows);
                    });
                }
            }, ThreadPriority.Normal, true);
        }

        /// <summary>
        /// Blocks the caller until DB.SelectTable returns. The callback runs before this method
        /// returns.
        /// </summary>
        public void SelectTableSync<T>(SelectCallback<T> callback) where T : new()
        {
            var rows = db.SelectTable<T>();
            if (callback != null)
            {
                callback(rows);
            }
        }

        /// <summary>
        /// Returns the rows directly, for callers that want a value rather than a callback.
        /// </summary>
        public List<T> SelectTableSync<T>() where T : new()
        {
            return db.SelectTable<T>();
        }

        public void Update(object obj, UpdateCallback callback = null)
        {
            Loom.StartSingleThread(() =>
            {
                var numOfModifiedRows = db.Update(obj);
                if (callback != null)
                {
                    Loom.DispatchToMainThread(() =>
                    {
                        callback(numOfModifiedRows);
                    });
                }
            }, ThreadPriority.Normal, true);
        }

        /// <summary>
        /// Takes a List&lt;object&gt;, so a typed list must be converted first, for example with
        /// Cast&lt;object&gt;().ToList() as InsertAll does internally.
        /// </summary>
        public void UpdateAll(List<object> objs, UpdateCallback callback = null)
        {
            Loom.StartSingleThread(() =>
            {
                var numOfModifiedRows = db.UpdateAll(objs);
                if (callback != null)
                {
                    Loom.DispatchToMainThread(() =>
                    {
                        callback(numOfModifiedRows);
                    });
                }
            }, ThreadPriority.Normal, true);
        }

        /// <summary>
        /// A List&lt;T&gt; whose element type is not object does not convert to List&lt;object&gt;.
        /// Such a list binds to this overload and is passed to DB.Delete as one object.
        /// </summary>
        public void Delete(object obj, DeleteCallback callback = null)
        {
            Loom.StartSingleThread(() =>
            {
                var numOfDeletedRows = db.Delete(obj);
                if (callback != null)
                {
                    Loom.DispatchToMainThread(() =>
                    {
                        callback(numOfDeletedRows);
                    });
                }
            }, ThreadPriority.Normal, true);
        }

        /// <summary>
        /// Chosen only for an actual List&lt;object&gt;, which DB.Delete receives as a whole.
        /// </summary>
        public void Delete(List<object> objs, DeleteCallback callback = null)
        {
            Loom.StartSingleThread(() =>
            {
                var numOfDeletedRows = db.Delete(objs);
                if (callback != null)
                {
                    Loom.DispatchToMainThread(() =>
                    {
                        callback(numOfDeletedRows);
                    });
                }
            }, ThreadPriority.Normal, true);
        }

        /// <summary>
        /// Goes through DB.DeleteAll&lt;T&gt;, the same call TalladorSettings.RestoreTable uses to
        /// clear a table before reloading it.
        /// </summary>
        public void DeleteAll<T>(DeleteCallback callback = null)
        {
            Loom.StartSingleThread(() =>
            {
                var numOfDeletedRows = db.DeleteAll<T>();
                if (callback != null)
                {
                    Loom.DispatchToMainThread(() =>
                    {
                        callback(numOfDeletedRows);
                    });
                }
            }, ThreadPriority.Normal, true);
        }

        public void ExecuteQuery<T>(String query, QueryCallback<T> callback, params object[] args) where T : new()
        {
            Loom.StartSingleThread(() =>
            {
                var rows = db.ExecuteQuery<T>(query, args);
                if (callback != null)
                {
                    Loom.DispatchToMainThread(() =>
                    {
                        callback(rows);
                    });
                }
            }, ThreadPriority.Normal, true);
        }

        /// <summary>
        /// callback has no default value, but null is accepted and just skips the notification.
        /// </summary>
        public void ExecuteNonQuery(String query, NonQueryCallback callback, params object[] args)
        {
            Loom.StartSingleThread(() =>
            {
                var numOfAffectedRows = db.ExecuteNonQuery(query, args);
                if (callback != null)
                {
                    Loom.DispatchToMainThread(() =>
                    {
                        callback(numOfAffectedRows);
                    });
                }
            }, ThreadPriority.Normal, true);
        }

        /// <summary>
        /// The callback gets the raw object that DB.ExecuteScalar returned.
        /// </summary>
        public void ExecuteScalar(String query, ScalarCallback callback, params object[] args)
        {
            Loom.StartSingleThread(() =>
            {
                var result = db.ExecuteScalar(query, args);
                if (callback != null)
                {
                    Loom.DispatchToMainThread(() =>
                    {
                        callback(result);
                    });
                }
            }, ThreadPriority.Normal, true);
        }

        /// <summary>
        /// Runs the scalar query on the caller's thread and returns its result directly.
        /// </summary>
        public object ExecuteScalarSync(String query, params object[] args)
        {
            return db.ExecuteScalar(query, args);
        }

        /// <summary>
        /// TalladorSettings reaches DB.CreateTable&lt;T&gt; by reflection instead, for types known
        /// only by name.
        /// </summary>
        public void CreateTable<T>(CreateTableCallback callback = null) where T : new()
        {
            Loom.StartSingleThread(() =>
            {
                db.CreateTable<T>();
                if (callback != null)
                {
                    Loom.DispatchToMainThread(() =>
                    {
                        callback();
                    });
                }
            }, ThreadPriority.Normal, true);
        }

        /// <summary>
        /// Drops the table for T on the worker thread, then calls the optional callback on the main
        /// thread.
        /// </summary>
        public void DropTable<T>(DropTableCallback callback = null) where T : new()
        {
            Loom.StartSingleThread(() =>
            {
                db.DropTable<T>();
                if (callback != null)
                {
                    Loom.DispatchToMainThread(() =>
                    {
                        callback();
                    });
                }
            }, ThreadPriority.Normal, true);
        }
    }
}
