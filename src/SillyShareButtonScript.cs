/*
 * On click, tells the cockpit the app may leave and opens an invite view whose message depends on
 * the screen the button is set to: the player name, current prize name or current skin name
 * followed by the hashtag, or a fixed line for the settings screen.
 */
using QUADETRA.QUADETRACockpit;
using QUADETRA.QUADETRAUtils;
using QUADETRA.QUADETRAUtils.C_Sharp.mod001;
using UnityEngine;

public class SillyShareButtonScript : BaseInternetButtonScript
{
    public enum InviteType
    {
        GameoverScreen,
        PrizeMachineScreen,
        SkinStoreScreen,
        SettingsScreen
    }


    public InviteType inviteType;

    protected override void ButtonClickAction()
    {
        Cockpit.WillLeaveForActions();

        // A value outside the four cases opens nothing.
        switch (inviteType)
        {
            case InviteType.GameoverScreen:
                SillyProductUtils.ShowInviteView(SingletonGO<GameManager>.Instance.PlayerManagerScript.GetPlayerName() + "! #SillySlide");
                break;
            case InviteType.PrizeMachineScreen:
                SillyProductUtils.ShowInviteView(PrizeMachineManager.Instance.GetCurrPrizeName() + "! #SillySlide");
                break;
            case InviteType.SkinStoreScreen:
                SillyProductUtils.ShowInviteView(SingletonGO<SSManager>.Instance.GetCurrSkinName() + "! #SillySlide");
                break;
            case InviteType.SettingsScreen:
                SillyProductUtils.ShowInviteView("Let's slide together! #SillySlide");
                break;
            default:
                break;
        }
    }
}
