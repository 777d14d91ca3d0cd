// SQLite4Unity3d's type names, handed on to sqlite-net-pcl (referenced under the extern alias
// sqlitenet, since DB.cs names its own alias SQLite, which the package's namespace would clash with).
extern alias sqlitenet;
global using SQLiteConnection = sqlitenet::SQLite.SQLiteConnection;
global using SQLiteException = sqlitenet::SQLite.SQLiteException;
global using TableMapping = sqlitenet::SQLite.TableMapping;
global using SQLiteCommand = sqlitenet::SQLite.SQLiteCommand;
global using SQLiteOpenFlags = sqlitenet::SQLite.SQLiteOpenFlags;
global using PrimaryKeyAttribute = sqlitenet::SQLite.PrimaryKeyAttribute;
