/*
 * Reports a fixed build string and an empty patch string as the version.
 */
namespace QUADETRA.QUADETRACockpit
{
	public class CockpitVersion 
	{
		public CockpitVersion() 
		{}

		public static string Build 
		{
			get {
				return "2.1.0";
			}
		}

		public static string Patch 
		{
			get {
				return "";
			}
		}
	}
}
