/*
 * Persists version numbers in ExtendedPlayerPrefs: one for the whole database and one per db
 * object, the latter under dbobj_ followed by the object's name. Each setter flushes immediately,
 * and each getter returns 0 when nothing is stored.
 */
using UnityEngine;
using QUADETRA.QUADETRAExtendedPlayerPrefs;

public class TalladorPrefs
{
    private const string KEY_DATABASE_VERSION = "databaseVersion";
    private const string KEY_DB_OBJECT_VERSION = "dbobj_";

    public static int DatabaseVersion
    {
        get
        {
            // Because of the 0 default, a fresh install counts as older than any configured
            // dbVersion of 1 or more.
            return ExtendedPlayerPrefs.GetInt(KEY_DATABASE_VERSION, 0);
        }
        set
        {
            ExtendedPlayerPrefs.SetInt(KEY_DATABASE_VERSION, value);
            ExtendedPlayerPrefs.Flush();
        }
    }


    public static int GetDbObjectVersion(string dbObjectName)
    {
        return ExtendedPlayerPrefs.GetInt(KEY_DB_OBJECT_VERSION + dbObjectName, 0);
    }


    public static void SetDbObjectVersion(string dbObjectName, int version)
    {
        ExtendedPlayerPrefs.SetInt(KEY_DB_OBJECT_VERSION + dbObjectName, version);
        ExtendedPlayerPrefs.Flush();
    }
}
