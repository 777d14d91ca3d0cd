/*
 * Opens a settings panel by hiding the game UI and gameover holder, and closes it by restoring
 * them with a click sound. Escape closes the panel only while isActive is set by ActivateSettings.
 */
using QUADETRA.QUADETRACockpit;
using QUADETRA.QUADETRAUtils;
using QUADETRA.QUADETRAUtils.C_Sharp.mod001;
using UnityEngine;

public class Settings : MonoBehaviour
{


    public RestoreIAPButtonScript restoreButtonScript;
    private bool isActive;

    public void ActivateSettings()
    {
        SingletonGO<GameManager>.Instance.GameUIScript.DisableGameUI();
        SingletonGO<GameManager>.Instance.GameoverScript.SetGameoverHolder(false);
        gameObject.SetActive(true);
        isActive = true;
    }

    public void DisableSettings()
    {
        SingletonGO<SoundManager>.Instance.PlaySound(SingletonGO<SoundManager>.Instance.buttonClick);
        SingletonGO<GameManager>.Instance.GameUIScript.ActivateGameUI();
        SingletonGO<GameManager>.Instance.GameoverScript.SetGameoverHolder(true);
        gameObject.SetActive(false);
        isActive = false;
    }

    private void Update()
    {
        // The isActive check keeps Escape from closing a panel that was not opened through
        // ActivateSettings.
        if (Input.GetKeyDown(KeyCode.Escape) && isActive)
        {
            DisableSettings();
        }
    }
}
