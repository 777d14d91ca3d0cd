/*
 * Shows one theme-specific buffer object at a time. Awake hides all five, ActivateBuffer picks the
 * one that matches the GameManager's current theme and shows it, and DisableBuffer hides it again.
 * The chosen object is kept in currBuffer, so DisableBuffer depends on an earlier ActivateBuffer
 * call.
 */
using UnityEngine;
using QUADETRA.QUADETRAUtils;
using DG.Tweening;

public class Buffers : MonoBehaviour
{
    public GameObject desert_Buffer;
    public GameObject disco_Buffer;
    public GameObject snow_Buffer;
    public GameObject candy_Buffer;
    public GameObject robot_Buffer;

    /// <summary>
    /// Set by ActivateBuffer and cleared by DisableBuffer. It is null before the first activation
    /// and after each disable.
    /// </summary>
    private GameObject currBuffer;

    void Awake() 
    {
        desert_Buffer.SetActive(false);
        disco_Buffer.SetActive(false);
        snow_Buffer.SetActive(false);
        candy_Buffer.SetActive(false);
        robot_Buffer.SetActive(false);
    }

    public void ActivateBuffer()
    {
        switch(SingletonGO<GameManager>.Instance.GetTheme())
        {
            case GameManager.GameTheme.Desert:
                currBuffer = desert_Buffer;
            break;

            case GameManager.GameTheme.Disco:
                currBuffer = disco_Buffer;
            break;

            case GameManager.GameTheme.Snow:
                currBuffer = snow_Buffer;
            break;

            case GameManager.GameTheme.Candy:
                currBuffer = candy_Buffer;
            break;

            case GameManager.GameTheme.Robot:
                currBuffer = robot_Buffer;
            break;
        }

        // If the theme matches no case, currBuffer keeps its previous value, which is null after
        // DisableBuffer.
        currBuffer.SetActive(true);
    }
    public void DisableBuffer()
    {
        // Needs a preceding ActivateBuffer, because currBuffer is null otherwise.
        currBuffer.SetActive(false);
        currBuffer = null;
    }
}
