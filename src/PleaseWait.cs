/*
 * Shows or hides its own game object as a wait overlay, as Strip does around purchases.
 */
using QUADETRA.POAIAP;
using UnityEngine;

public class PleaseWait : MonoBehaviour
{


    public void ActivatePleaseWait()
    {
        gameObject.SetActive(true);
    }

    public void DisablePleaseWait()
    {
        gameObject.SetActive(false);
    }
}
