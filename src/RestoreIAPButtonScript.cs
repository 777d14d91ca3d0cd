using System.Collections.Generic;
using QUADETRA.POAIAP;
using QUADETRA.QUADETRACockpit;

namespace QUADETRA.QUADETRAUtils.C_Sharp.mod001
{
    /// <summary>
    /// Settings' restore button: asks the store for earlier purchases; any purchase found makes the game
    /// ads free, as buying one does.
    /// </summary>
    public class RestoreIAPButtonScript : BaseInternetButtonScript
    {
        protected override void ButtonClickAction()
        {
            base.ButtonClickAction();
            IAP.RestorePurchases(delegate (List<string> restored)
            {
                CockpitPrefs.RestoredIAP = true;
                if (restored.Count > 0 && !Cockpit.AdsFree)
                {
                    Cockpit.AdsFreeAcquired();
                }
            });
        }
    }
}
