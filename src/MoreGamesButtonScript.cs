/*
 * On click, tells the cockpit the app may leave and opens a fixed store URL, without running the
 * base click handling.
 */
using QUADETRA.QUADETRACockpit;
using QUADETRA.QUADETRAUtils.C_Sharp.mod001;
using UnityEngine;

public class MoreGamesButtonScript : BaseInternetButtonScript
{

    protected override void ButtonClickAction()
    {
        Cockpit.WillLeaveForActions();
        Application.OpenURL("https://play.google.com/store/apps/dev?id=DEVELOPER_ID");
    }
}
