using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Bursts its coins out, then hides them once the longest coin animation (1.07 s) is over.
/// </summary>
public class EarnCoinsAnimationManager : MonoBehaviour
{
    public static EarnCoinsAnimationManager Instance;

    public List<EarnCoinAnimation> coins;

    private void Awake()
    {
        Instance = this;
    }

    public void ActivateEarnCoinsAnimation()
    {
        CancelInvoke("DisableCoins");
        foreach (EarnCoinAnimation coin in coins)
        {
            coin.ActivateAnimation();
        }
        Invoke("DisableCoins", 1.1f);
    }

    private void DisableCoins()
    {
        foreach (EarnCoinAnimation coin in coins)
        {
            coin.Disable();
        }
    }
}
