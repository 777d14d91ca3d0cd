/*
 * Toggles the stored sound preference, muting or unmuting all audio through the listener volume,
 * and keeps the icon in step with the preference.
 */
using UnityEngine;
using UnityEngine.UI;

public class SoundButtonScript : BaseButtonScript
{

    public Image soundImage;
    public Sprite soundOff;
    public Sprite soundOn;


    private void Start()
    {
        // Only the icon is set at start; this script does not set the listener volume here.
        if (GamePrefs.GetSound())
        {
            soundImage.sprite = soundOn;
        }
        else
        {
            soundImage.sprite = soundOff;
        }
    }

    protected override void ButtonClickAction()
    {
        bool sound = GamePrefs.GetSound();

        switch (sound)
        {
            case true:
                AudioListener.volume = 0f;
                GamePrefs.SetSound(false);
                soundImage.sprite = soundOff;
                break;
            case false:
                AudioListener.volume = 1f;
                GamePrefs.SetSound(true);
                soundImage.sprite = soundOn;
                break;
        }
    }
}
