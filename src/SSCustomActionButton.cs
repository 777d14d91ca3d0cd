/*
 * Backs the skin store's action button. Play and PlayRandom hand a skin index to the player
 * manager, close the skin store and start a fade. PurchaseIAP buys the product for the skin
 * currently shown. Awake builds a map from skin index to purchase product, which PurchaseIAP
 * reads, so Awake must run before any purchase. While a purchase is pending, a please-wait overlay
 * is shown. The purchase callback unlocks the skin on success, may grant ads-free status, and
 * hides the overlay whatever the result.
 */
using System.Collections.Generic;
using UnityEngine;
using QUADETRA;
using QUADETRA.QUADETRACockpit;
using QUADETRA.POAIAP;
using QUADETRA.QUADETRAUtils;

public class SSCustomActionButton : SSActionButton
{
    /// <summary>
    /// Keyed by an SSSkin's skinInfo.skinIndex, not by its position in the slider.
    /// </summary>
    private Dictionary<int, IAPProductEnum> productEnumDict;

    void Awake()
    {
        // Dictionary.Add throws on a duplicate key, so each index from 1 to 35 appears once. A
        // skin whose skinIndex falls outside that range has no entry, and the indexer in
        // PurchaseIAP throws KeyNotFoundException for it.
        productEnumDict = new Dictionary<int, IAPProductEnum>();
        productEnumDict.Add(1, IAPProductEnum.SillySam);
        productEnumDict.Add(2, IAPProductEnum.RocketFrog);
        productEnumDict.Add(3, IAPProductEnum.DoorSlider);
        productEnumDict.Add(4, IAPProductEnum.SledgeGirl);
        productEnumDict.Add(5, IAPProductEnum.Giraffe);
        productEnumDict.Add(6, IAPProductEnum.HockeyMonkey);
        productEnumDict.Add(7, IAPProductEnum.BathtubBob);
        productEnumDict.Add(8, IAPProductEnum.Snowman);
        productEnumDict.Add(9, IAPProductEnum.CatOnAPlane);
        productEnumDict.Add(10, IAPProductEnum.RoadWorker);
        productEnumDict.Add(11, IAPProductEnum.PartyBoy);
        productEnumDict.Add(12, IAPProductEnum.DesertPirate);
        productEnumDict.Add(13, IAPProductEnum.Panda);
        productEnumDict.Add(14, IAPProductEnum.ManInABox);
        productEnumDict.Add(15, IAPProductEnum.CamelRider);
        productEnumDict.Add(16, IAPProductEnum.BullRider);
        productEnumDict.Add(17, IAPProductEnum.GeekySurfer);
        productEnumDict.Add(18, IAPProductEnum.Android);
        productEnumDict.Add(19, IAPProductEnum.Chicken);
        productEnumDict.Add(20, IAPProductEnum.PoolPartyPig);
        productEnumDict.Add(21, IAPProductEnum.Platypus);
        productEnumDict.Add(22, IAPProductEnum.CouchSurfer);
        productEnumDict.Add(23, IAPProductEnum.PsyFly);
        productEnumDict.Add(24, IAPProductEnum.GingerCandyman);
        productEnumDict.Add(25, IAPProductEnum.WhaleSailor);
        productEnumDict.Add(26, IAPProductEnum.BlackNinja);
        productEnumDict.Add(27, IAPProductEnum.Confectioner);
        productEnumDict.Add(28, IAPProductEnum.Popcorn);
        productEnumDict.Add(29, IAPProductEnum.GoldMiner);
        productEnumDict.Add(30, IAPProductEnum.Rapper);
        productEnumDict.Add(31, IAPProductEnum.TheKing);
        productEnumDict.Add(32, IAPProductEnum.PartyGirl);
        productEnumDict.Add(33, IAPProductEnum.SheRobot);
        productEnumDict.Add(34, IAPProductEnum.CyclopBot);
        productEnumDict.Add(35, IAPProductEnum.SugarRushGirl);
    }

    public override void SetBuyImage()
    {
        base.SetBuyImage();
    }
    public override void SetPlayImage()
    {
        base.SetPlayImage();
    }

    /// <summary>
    /// The active skin index is read only after base.Play has run, so SetPlayer gets the value as
    /// it stands after the base behavior.
    /// </summary>
    public override void Play()
    {
        base.Play();
        SingletonGO<GameManager>.Instance.PlayerManagerScript.SetPlayer(SingletonGO<SSManager>.Instance.GetActiveSkinIndex());
        SingletonGO<GameManager>.Instance.SkinStoreScript.DisableSkinStore();
        SingletonGO<GameManager>.Instance.TransitionScript.FadeIn(0.2f);
    }

    /// <summary>
    /// Unlike Play, this does not call the base method; the index passed to SetPlayer is whatever
    /// SSManager.PlayRandomSkin returns.
    /// </summary>
    public override void PlayRandom()
    {
        SingletonGO<GameManager>.Instance.PlayerManagerScript.SetPlayer(SingletonGO<SSManager>.Instance.PlayRandomSkin());
        SingletonGO<GameManager>.Instance.SkinStoreScript.DisableSkinStore();
        SingletonGO<GameManager>.Instance.TransitionScript.FadeIn(0.2f);
    }

    public override void CantUnlock() { base.CantUnlock(); }

    public override void Unlock()
    {
        base.Unlock();
    }

    public override bool CheckAchievementCondition()
    {
        return base.CheckAchievementCondition();
    }

    /// <summary>
    /// base.PurchaseIAP runs whether or not the device is online, but everything after it is
    /// skipped when Utils.IsOnline is false.
    /// </summary>
    public override void PurchaseIAP()
    {
        base.PurchaseIAP();

        if (Utils.IsOnline)
        {
            Cockpit.WillLeaveForActions();
            // The overlay shown here is hidden only inside the purchase callback, so it stays up
            // until IAP.Purchase reports a result.
            SingletonGO<GameManager>.Instance.PleaseWaitScript.ActivatePleaseWait();
            // SS_CurrentSkinIndex picks a slot in SS_SkinsIndex, and the lookup key is that skin's
            // own skinIndex. For example, a skin in slot 0 whose skinIndex is 3 buys the product
            // mapped to 3.
            int key = SingletonGO<SSManager>.Instance.SS_SkinsIndex[SingletonGO<SSManager>.Instance.SS_CurrentSkinIndex].GetComponent<SSSkin>().skinInfo.skinIndex;
            IAP.Purchase(productEnumDict[key],
            new System.Action<bool>((obj) =>
            {
                // obj is the success flag from the purchase; when it is false nothing is unlocked,
                // but the overlay is still hidden below.
                if (obj)
                {
                    Unlock();

                    // A successful skin purchase also grants ads-free status; this check skips
                    // AdsFreeAcquired when Cockpit already reports AdsFree.
                    if (!Cockpit.AdsFree)
                    {
                        Cockpit.AdsFreeAcquired();
                    }
                }

                SingletonGO<GameManager>.Instance.PleaseWaitScript.DisablePleaseWait();
            }));
        }
    }
}
