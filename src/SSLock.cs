using UnityEngine;
using QUADETRA.QUADETRAUtils;

/// <summary>
/// The store's lock sign, shown while the centred skin is locked.
/// </summary>
public class SSLock : MonoBehaviour
{
    public void InitSSLock()
    {
        SetLock(false);
    }

    public void SetLock(bool set)
    {
        gameObject.SetActive(set);
    }

    /// <summary>
    /// Called by SSManager when the centred skin gets unlocked.
    /// </summary>
    public virtual void Unlock()
    {
        SetLock(false);
        SingletonGO<SSManager>.Instance.PlayParticleSystem();
    }
}
