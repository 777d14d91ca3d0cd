using System.IO;
using UnityEngine;

namespace QUADETRA.QUADETRAUtils
{
	/// <summary>
	/// Storage folders and connectivity of the device.
	/// </summary>
	public static class Utils
	{
		/// <summary>
		/// The app's private storage.
		/// </summary>
		public static string InternalPath
		{
			get
			{
				string path = Application.persistentDataPath;
				Directory.CreateDirectory(path);
				return path;
			}
		}

		/// <summary>
		/// Shared storage outside the private folder: a sibling folder named after it, with
		/// "-external" appended.
		/// </summary>
		public static string ExternalPath
		{
			get
			{
				string path = Path.GetFullPath(Application.persistentDataPath).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + "-external";
				Directory.CreateDirectory(path);
				return path;
			}
		}

		public static bool IsOnline
		{
			get { return Application.internetReachability != NetworkReachability.NotReachable; }
		}
	}
}
