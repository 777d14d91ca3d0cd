/*
 * Exposes one public method that asks the singleton SoundManager to play its buttonClick clip.
 */
using UnityEngine;
using QUADETRA;
using QUADETRAUtils = QUADETRA.QUADETRAUtils;

public class ButtonClickedSound : MonoBehaviour {
    public void PlayButtonClick() {
        QUADETRAUtils.SingletonGO<SoundManager>.Instance.PlaySound( QUADETRAUtils.SingletonGO<SoundManager>.Instance.buttonClick );
    }
}
