// Stand-in for the SQLite4Unity3d plug-in's SQLite3 helpers, handed on to sqlite-net-pcl (its other names are aliased in src/Game.csproj).
namespace SQLite4Unity3d
{
	public static class SQLite3
	{
		public static class Result
		{
			public const global::SQLite.SQLite3.Result Error = global::SQLite.SQLite3.Result.Error;
		}

		public static long LastInsertRowid(SQLitePCL.sqlite3 db)
		{
			return global::SQLite.SQLite3.LastInsertRowid(db);
		}
	}
}
