using System.Globalization;
using System.IO;
using QUADETRA.QUADETRALoom;
using QUADETRA.QUADETRAUtils;
using UnityEngine;

namespace QUADETRA.QUADETRACockpit
{
	/// <summary>
	/// What the engine tells about the device. Its step finishes on the next main-thread turn, so
	/// the caller has the instance in hand before OnInitialized runs.
	/// </summary>
	public class Device : SyncObject<Device>
	{
		public string DeviceIdentifier { get; private set; }
		public string DeviceModel { get; private set; }
		public string SystemVersion { get; private set; }
		public string Language { get; private set; }
		public string Location { get; private set; }
		public string GameVersion { get; private set; }
		public bool DeviceJailbroken { get; private set; }

		protected override void AcquireData()
		{
			DeviceIdentifier = SystemInfo.deviceUniqueIdentifier;
			DeviceModel = SystemInfo.deviceModel;
			SystemVersion = SystemInfo.operatingSystem;
			Language = Application.systemLanguage.ToString();
			Location = RegionInfo.CurrentRegion.TwoLetterISORegionName;
			GameVersion = Application.version;
			// A rooted Android device carries an su binary.
			DeviceJailbroken = File.Exists("/system/bin/su") || File.Exists("/system/xbin/su");
			Loom.DispatchToMainThread(StepFinished);
		}
	}
}
