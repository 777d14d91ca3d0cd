/*
 * A singleton that plays one-shot clips through a single AudioSource, adding one in Awake when
 * none was assigned. Start sets the global AudioListener volume to 1 or 0 from the saved sound
 * setting, so muting silences every sound in the scene, not only these clips.
 */
using QUADETRA.QUADETRAUtils;
using UnityEngine;

/// <summary>
/// Plays the game's sound effects through one AudioSource; the sound setting mutes the listener.
/// </summary>
public class SoundManager : SingletonGO<SoundManager>
{
    public AudioSource audioSource;

    public AudioClip buttonClick;
    public AudioClip buttonAppears;
    public AudioClip woosh;
    public AudioClip newRecord;
    public AudioClip Store_Swipe;
    public AudioClip Prize_MachineShake;
    public AudioClip Prize_PrizeAppears;
    public AudioClip Prize_CoinInsert;
    public AudioClip Prize_WinPrize;

    private void Awake()
    {
        if (audioSource == null)
        {
            audioSource = gameObject.AddComponent<AudioSource>();
        }
    }

    private void Start()
    {
        AudioListener.volume = GamePrefs.GetSound() ? 1f : 0f;
    }

    public void PlaySound(AudioClip clip)
    {
        audioSource.PlayOneShot(clip);
    }
}
