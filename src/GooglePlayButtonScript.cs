/*
 * On click, runs the base click handling, tells the cockpit the app may leave, then starts game
 * services authentication with a null argument.
 */
using QUADETRA.QUADETRAUtils.C_Sharp.mod001;
using UnityEngine;

public class GooglePlayButtonScript : BaseInternetButtonScript
{


    private void Awake()
    {
    }

    protected override void ButtonClickAction()
    {
        base.ButtonClickAction();
        QUADETRA.QUADETRACockpit.Cockpit.WillLeaveForActions();
        QUADETRA.QUADETRAUtils.Singleton<QUADETRA.QUADETRACockpit.GameServices>.Instance.Authenticate(null);
    }
}
