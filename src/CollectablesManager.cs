using QUADETRA.QUADETRAUtils;
using UnityEngine;

/// <summary>
/// Counts the coins picked up in a run; each is worth two once double coins are owned.
/// </summary>
public class CollectablesManager : MonoBehaviour
{
    public static CollectablesManager Instance;

    private bool doubleCoins;

    private void Awake()
    {
        Instance = this;
        doubleCoins = GamePrefs.GetDoubleCoins();
    }

    public void CollectCoin()
    {
        int coins = GamePrefs.GetCoins() + (doubleCoins ? 2 : 1);
        GamePrefs.SetCoins(coins);
        SingletonGO<GameManager>.Instance.GameUIScript.UpdateCoinsText(coins);
    }

    public void SetDoubleCoins()
    {
        doubleCoins = true;
    }

    public void RefreshCoins()
    {
        SingletonGO<GameManager>.Instance.GameUIScript.RefreshCoinsText();
    }
}
