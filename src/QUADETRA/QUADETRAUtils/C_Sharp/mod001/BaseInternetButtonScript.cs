using QUADETRA.QUADETRACockpit;

namespace QUADETRA.QUADETRAUtils.C_Sharp.mod001
{
	/// <summary>
	/// A button whose action needs the internet: offline, a click shows the no-connection dialog
	/// instead.
	/// </summary>
	public class BaseInternetButtonScript : BaseButtonScript
	{
		public override void ButtonClicked()
		{
			if (Utils.IsOnline)
			{
				ButtonClickAction();
			}
			else
			{
				Cockpit.ShowNoConnectivityDialog(null);
			}
		}
	}
}
