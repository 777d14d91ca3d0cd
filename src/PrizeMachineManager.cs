/*
 * Runs the prize-machine screen and decides which character each play awards. RaffleMachine
 * advances a stored sequence index that stops at 26 and looks up the prize type for that step. It
 * then picks a character: a new one from an unlocked theme, a theme opener from a locked theme
 * (unlocking that theme), or a random one that may already be owned or may not exist. Fallbacks
 * chain between these pickers. The pick is kept in currPrizeCharacter and currPrizeIndex, and its
 * skin is unlocked through SSManager. PlayPrize equips it, while ExitPrizeScreen and Retry clear
 * it. The unlocked-themes list is loaded from GamePrefs in Awake and saved to GamePrefs with each
 * new unlock.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using QUADETRA;
using QUADETRAUtils = QUADETRA.QUADETRAUtils;

public class PrizeMachineManager : MonoBehaviour {

    /* TYPES
    Character new, world new, random
    W1 - world
    W2 - character
    W3 - character
    W4 - world
    W5 - character
    W6 - character
    W7 - character
    W8 - world
    W9 - character
    W10 - character
    W11 - character
    W12 - character
    W13 - character
    W14 - world

    +15   Random

    +16   character
    +17   Random
    +18   character
    +19   Random

    +20   character
    +21   Random
    +22   character
    +23   Random

    +24   Random
    +25   character
    +26   Random    */

    private enum PrizeType {
        NewWorld, NewCharacter, Random, NoCharacter
    };

    [HideInInspector] public static PrizeMachineManager Instance;
    public GameObject directionalLight;
    public GrabMachineAnimation machineAnimationScript;
    public List<PrizeCharacter> prizeCharacterList;
    /// <summary>
    /// Maps steps 1 to 26 to a prize type. RaffleMachine looks up whatever index it reaches, so
    /// that index must be a key here.
    /// </summary>
    private Dictionary<int, PrizeType> prizeReleaseSeq;  // (seq index, prize type)
    /// <summary>
    /// In-memory copy of the unlocked themes. Each theme added here at runtime is saved to
    /// GamePrefs and flushed straight away.
    /// </summary>
    private List<GameManager.GameTheme> unlockedThemesList;
    /// <summary>
    /// Zero-based skin index of the current prize (storeIndex - 1), or -1 when there is none.
    /// </summary>
    private int currPrizeIndex;
    private PrizeCharacter currPrizeCharacter;
    /// <summary>
    /// True only when the last raffle unlocked a skin that SSManager reported as not owned.
    /// </summary>
    private bool isCurrPrizeNew;

    void Awake() {
        // A second instance destroys its own GameObject and leaves Instance as it is.
        if( Instance != null && Instance != this ) {
            Destroy( this.gameObject );
            return;
        }
        Instance = this;

        InitPrizeReleaseSequence();
        InitUnlockedThemes();

        // The manager hides itself after setup; ActivatePrizeScreen shows it.
        this.gameObject.SetActive( false );
    }

    void Update() {
        // Escape is ignored while the grab animation runs, so the prize state is not cleared
        // partway through it.
        if( Input.GetKeyDown( KeyCode.Escape ) && !machineAnimationScript.isAnimating ) {
            Instance.ExitPrizeScreen();
        }
    }

    public void ActivatePrizeScreen() {
        this.gameObject.SetActive( true );
        this.directionalLight.SetActive( true );
        this.machineAnimationScript.Activate();

        WeatherManager.Instance.DisableCurrWeather();

        QUADETRAUtils.SingletonGO<GameManager>.Instance.GameoverScript.SetGameoverHolder( false );
        QUADETRAUtils.SingletonGO<GameManager>.Instance.GameUIScript.DisableGameUI();
    }

    /// <summary>
    /// Restores the weather, the game-over holder and the HUD, and returns the strips from the
    /// machine. ResetPrizeMachine then clears the prize and hides this screen.
    /// </summary>
    public void ExitPrizeScreen() {
        WeatherManager.Instance.ActivateCurrWeather();
        QUADETRAUtils.SingletonGO<GameManager>.Instance.GameoverScript.SetGameoverHolder( true );
        StripManager.Instance.ExitFromPrizeMachine();

        QUADETRAUtils.SingletonGO<GameManager>.Instance.GameUIScript.ActivateGameUI();

        ResetPrizeMachine();
    }

    /// <summary>
    /// PlayPrize reads currPrizeIndex, so it must run after RaffleMachine and before
    /// ResetPrizeMachine or Retry set the index to -1. SSManager takes the index, and the player is
    /// then built from SSManager's resulting active skin index.
    /// </summary>
    public void PlayPrize() {
        QUADETRAUtils.SingletonGO<SSManager>.Instance.SetActiveSkinIndexOrder( currPrizeIndex );
        QUADETRAUtils.SingletonGO<GameManager>.Instance.PlayerManagerScript.SetPlayer( QUADETRAUtils.SingletonGO<SSManager>.Instance.GetActiveSkinIndex() );

        StripManager.Instance.ResetStrips();

        // Uses DisableGameover rather than SetGameoverHolder, so the buttons move back below the
        // screen and stay disabled until the next game over.
        QUADETRAUtils.SingletonGO<GameManager>.Instance.GameoverScript.DisableGameover();

        QUADETRAUtils.SingletonGO<GameManager>.Instance.GameUIScript.ActivateGameUI();

        QUADETRAUtils.SingletonGO<GameManager>.Instance.TransitionScript.FadeIn( 0.2f );

        ResetPrizeMachine();
    }

    private void ResetPrizeMachine() {
        // DisablePrize is called only when a prize exists, and -1 marks that none is held.
        if( currPrizeCharacter != null ) {
            currPrizeCharacter.DisablePrize();
            currPrizeCharacter = null;
        }

        isCurrPrizeNew = false;
        currPrizeIndex = -1;

        this.machineAnimationScript.ResetGrabMachine();
        this.directionalLight.SetActive( false );
        this.gameObject.SetActive( false );
    }

    /// <summary>
    /// Clears the prize like ResetPrizeMachine, but keeps the screen and light on and restarts the
    /// machine animation instead of hiding.
    /// </summary>
    public void Retry() {
        if( currPrizeCharacter != null ) {
            currPrizeCharacter.DisablePrize();
            currPrizeCharacter = null;
        }

        isCurrPrizeNew = false;
        currPrizeIndex = -1;

        this.machineAnimationScript.ResetGrabMachine();
        this.machineAnimationScript.Activate();
    }

    #region Prize Raffle
    private void InitPrizeReleaseSequence() {
        // Steps 1–14 are fixed and steps 15–26 mix Random with NewCharacter. The index stops at
        // 26, so every play after the sequence ends uses step 26, a Random prize.
        prizeReleaseSeq = new Dictionary<int, PrizeType>();
        prizeReleaseSeq.Add( 1, PrizeType.NewWorld );
        prizeReleaseSeq.Add( 2, PrizeType.NewCharacter );
        prizeReleaseSeq.Add( 3, PrizeType.NewCharacter );
        prizeReleaseSeq.Add( 4, PrizeType.NewWorld );
        prizeReleaseSeq.Add( 5, PrizeType.NewCharacter );
        prizeReleaseSeq.Add( 6, PrizeType.NewCharacter );
        prizeReleaseSeq.Add( 7, PrizeType.NewCharacter );
        prizeReleaseSeq.Add( 8, PrizeType.NewWorld );
        prizeReleaseSeq.Add( 9, PrizeType.NewCharacter );
        prizeReleaseSeq.Add( 10, PrizeType.NewCharacter );
        prizeReleaseSeq.Add( 11, PrizeType.NewCharacter );
        prizeReleaseSeq.Add( 12, PrizeType.NewCharacter );
        prizeReleaseSeq.Add( 13, PrizeType.NewCharacter );
        prizeReleaseSeq.Add( 14, PrizeType.NewWorld );
        prizeReleaseSeq.Add( 15, PrizeType.Random );
        prizeReleaseSeq.Add( 16, PrizeType.NewCharacter );
        prizeReleaseSeq.Add( 17, PrizeType.Random );
        prizeReleaseSeq.Add( 18, PrizeType.NewCharacter );
        prizeReleaseSeq.Add( 19, PrizeType.Random );
        prizeReleaseSeq.Add( 20, PrizeType.NewCharacter );
        prizeReleaseSeq.Add( 21, PrizeType.Random );
        prizeReleaseSeq.Add( 22, PrizeType.NewCharacter );
        prizeReleaseSeq.Add( 23, PrizeType.Random );
        prizeReleaseSeq.Add( 24, PrizeType.Random );
        prizeReleaseSeq.Add( 25, PrizeType.NewCharacter );
        prizeReleaseSeq.Add( 26, PrizeType.Random );
    }

    private void InitUnlockedThemes() {
        unlockedThemesList = new List<GameManager.GameTheme>();
        List<string> unlockedThemesStrList = GamePrefs.GetUnlockedThemes();

        // Names are matched exactly; a name that fits none of the five cases is skipped, so that
        // theme counts as locked here.
        foreach( string theme in unlockedThemesStrList ) {
            switch( theme ) {
                case "Snow" :
                    unlockedThemesList.Add( GameManager.GameTheme.Snow );
                    break;
                case "Desert" :
                    unlockedThemesList.Add( GameManager.GameTheme.Desert );
                    break;
                case "Disco" :
                    unlockedThemesList.Add( GameManager.GameTheme.Disco );
                    break;
                case "Candy" :
                    unlockedThemesList.Add( GameManager.GameTheme.Candy );
                    break;
                case "Robot" :
                    unlockedThemesList.Add( GameManager.GameTheme.Robot );
                    break;
            }
        }
    }

    // Update prize seq index and update currPrizeCharacter
    public void RaffleMachine() {
        // The index is incremented before the lookup, so a saved 0 plays step 1. Once the index
        // reaches 26 it is no longer saved and step 26 repeats; a saved value must be between 0
        // and 26 for the lookup to find a key.
        int prizeSeqIndex = GamePrefs.GetCurrentPrizeSeqIndex();
        if( prizeSeqIndex < 26 ) {
            prizeSeqIndex++;
            GamePrefs.SetCurrentPrizeSeqIndex( prizeSeqIndex );
        }

        PrizeType prizeResult = prizeReleaseSeq[prizeSeqIndex];
        WinNewPrize( prizeResult );

        // WinNewPrize leaves a character and its index, or null and -1 when WinRandom finds
        // nothing. The flag is set only when SSManager did not yet own the skin.
        isCurrPrizeNew = false;
        if( currPrizeIndex > -1 ) {
            if( !QUADETRAUtils.SingletonGO<SSManager>.Instance.IsSkinOwned( currPrizeIndex ) ) {
                QUADETRAUtils.SingletonGO<SSManager>.Instance.UnlockSkin( currPrizeIndex );
                isCurrPrizeNew = true;
            }
            // UnlockPrize on the character runs whether or not the skin was already owned.
            currPrizeCharacter.UnlockPrize();
        }
    }

    public PrizeCharacter GetCurrPrize() {
        return this.currPrizeCharacter;
    }

    public string GetCurrPrizeName() {
        // Reads currPrizeCharacter directly, so it needs a raffle that won something; with no
        // prize held, it throws a NullReferenceException.
        return AddSpaceToString.AddSpacesToSentence( this.currPrizeCharacter.identifier.ToString(), true );
    }

    public bool IsCurrPrizeNew() {
        return this.isCurrPrizeNew;
    }

    private void WinNewPrize( PrizeType prizeType ) {
        switch( prizeType ) {
            case PrizeType.NewCharacter :
                WinNewCharacter();
                break;

            case PrizeType.NewWorld :
                WinNewTheme();
                break;

            case PrizeType.Random :
                WinRandom();
                break;
        }
    }

    /// <summary>
    /// Picks in three stages. First comes a random unlocked theme that still has unowned non-opener
    /// characters, with each theme equally likely whatever its size. Then comes a rarity, and
    /// finally a character of that theme and rarity.
    /// </summary>
    private void WinNewCharacter() {
        List<PrizeCharacter> availableList = new List<PrizeCharacter>();
        List<PrizeCharacter.CharacterRarity> availableRarities = new List<PrizeCharacter.CharacterRarity>();
        List<GameManager.GameTheme> availableThemes = new List<GameManager.GameTheme>();

        foreach( PrizeCharacter pc in this.prizeCharacterList ) {
            // storeIndex is one-based while SSManager skin indices are zero-based, hence the -1
            // here and wherever a prize index is stored.
            if( unlockedThemesList.Contains( pc.theme ) && !pc.themeOpener && !QUADETRAUtils.SingletonGO<SSManager>.Instance.IsSkinOwned( pc.storeIndex - 1 ) ) {
                availableList.Add( pc );

                if( !availableThemes.Contains( pc.theme ) ) {
                    availableThemes.Add( pc.theme );
                }
            }
        }

        // When unlocked themes have nothing left to win, the prize falls back to WinRandom, which
        // may give an owned character or nothing.
        if( availableThemes.Count == 0 ) {
            WinRandom();
            return;
        }

        // Select random theme
        GameManager.GameTheme randomThemeSelected = availableThemes[ Random.Range( 0, availableThemes.Count ) ];
        List<PrizeCharacter> charactersBasedOnTheme = new List<PrizeCharacter>();
        foreach( PrizeCharacter pc in availableList ) {
            if( pc.theme == randomThemeSelected ) {
                charactersBasedOnTheme.Add( pc );

                if( !availableRarities.Contains( pc.rarity ) ) {
                    availableRarities.Add( pc.rarity );
                }
            }
        }

        // Select character rarity
        PrizeCharacter.CharacterRarity wonCharRar = PrizeCharacter.CharacterRarity.Common;
        // With two rarities present, Rare wins when the float is at least 0.85, about 15%;
        // otherwise Common stays. For example, 0.9 gives Rare and 0.5 gives Common.
        if( availableRarities.Count == 2 ) {
            float chance = Random.Range( 0f, 1f );
            if( chance >= 0.85f && chance <= 1f ) {
                wonCharRar = PrizeCharacter.CharacterRarity.Rare;
            }
        } else if( availableRarities.Count == 1 ) {
            // With one rarity present, that rarity is used, so the last unowned characters of a
            // theme can be won whatever their rarity.
            if( availableRarities.Contains( PrizeCharacter.CharacterRarity.Common ) ) {
                wonCharRar = PrizeCharacter.CharacterRarity.Common;
            } else if( availableRarities.Contains( PrizeCharacter.CharacterRarity.Rare ) ) {
                wonCharRar = PrizeCharacter.CharacterRarity.Rare;
            }
        }

        List<PrizeCharacter> charactersBasedOnRarity = new List<PrizeCharacter>();
        foreach( PrizeCharacter pc in charactersBasedOnTheme ) {
            if( pc.rarity == wonCharRar ) {
                charactersBasedOnRarity.Add( pc );
            }
        }

        // The list is empty only when the chosen rarity has no unowned character in the theme; the
        // prize then falls back to WinRandom.
        if( charactersBasedOnRarity.Count > 0 ) {
            currPrizeCharacter = charactersBasedOnRarity[ Random.Range( 0, charactersBasedOnRarity.Count ) ];
            currPrizeIndex = currPrizeCharacter.storeIndex - 1;
        } else {
            WinRandom();
        }
    }

    /// <summary>
    /// Gathers unowned theme openers from locked themes, picks one of their themes at random, and
    /// unlocks it in memory and in GamePrefs with an immediate flush. If a theme has several
    /// openers, the loop keeps the last one in prizeCharacterList. With no openers left, the prize
    /// becomes a new character instead.
    /// </summary>
    private void WinNewTheme() {
        List<GameManager.GameTheme> openerThemes = new List<GameManager.GameTheme>();
        List<PrizeCharacter> availableList = new List<PrizeCharacter>();
        foreach( PrizeCharacter pc in this.prizeCharacterList ) {
            if( !unlockedThemesList.Contains( pc.theme ) && pc.themeOpener && !QUADETRAUtils.SingletonGO<SSManager>.Instance.IsSkinOwned( pc.storeIndex - 1 ) ) {
                availableList.Add( pc );

                if( !openerThemes.Contains( pc.theme ) ) {
                    openerThemes.Add( pc.theme );
                }
            }
        }

        if( availableList.Count > 0 ) {
            GameManager.GameTheme selectedTheme = openerThemes[ Random.Range( 0, openerThemes.Count ) ];
            unlockedThemesList.Add( selectedTheme );
            GamePrefs.SetUnlockedTheme( selectedTheme );
            GamePrefs.Flush();
            foreach( PrizeCharacter toSelect in availableList ) {
                if( toSelect.theme == selectedTheme ) {
                    currPrizeCharacter = toSelect;
                    currPrizeIndex = toSelect.storeIndex - 1;
                }
            }
        } else {
            // Exceptional case prize is character
            WinNewCharacter();
        }
    }

    /// <summary>
    /// Rare is chosen at 0.85 or above, then any GameTheme value with equal weight, then a
    /// character with that rarity and theme. Owned skins and locked themes are not excluded, so the
    /// prize can be a duplicate, or nothing when no character matches.
    /// </summary>
    private void WinRandom() {
        // Determine rarity
        PrizeCharacter.CharacterRarity randRarity = PrizeCharacter.CharacterRarity.Common;
        float chance = Random.Range( 0f, 1f );
        if( chance >= 0.85f && chance <= 1f ) {
            randRarity = PrizeCharacter.CharacterRarity.Rare;
        }

        // Determine theme
        System.Array themeValues = System.Enum.GetValues( typeof( GameManager.GameTheme ) );
        System.Random random = new System.Random();
        // Next(Length) returns 0 to Length-1, so every enum value can be drawn.
        GameManager.GameTheme randTheme = (GameManager.GameTheme)themeValues.GetValue( random.Next( themeValues.Length ) );

        // Choose a random character
        List<PrizeCharacter> randomList = new List<PrizeCharacter>();
        foreach( PrizeCharacter pc in this.prizeCharacterList ) {
            if( pc.rarity == randRarity && pc.theme == randTheme ) {
                randomList.Add( pc );
            }
        }

        if( randomList.Count > 0 ) {
            currPrizeCharacter = randomList[ Random.Range( 0, randomList.Count ) ];
            currPrizeIndex = currPrizeCharacter.storeIndex - 1;
        } else {
            // No character exists with current values, win nothing :(
            currPrizeCharacter = null;
            currPrizeIndex = -1;
        }
    }
    #endregion

    // Unlock theme when unlocking gift container character
    public void AddUnlockedTheme( int index ) {
        // Matches by zero-based index, as the raffle does. The Contains check keeps a theme from
        // being added or saved twice, and each save is flushed at once.
        foreach( PrizeCharacter pc in this.prizeCharacterList ) {
            if( pc.storeIndex - 1 == index && !unlockedThemesList.Contains( pc.theme ) ) {
                GameManager.GameTheme theme = pc.theme;
                unlockedThemesList.Add( theme );
                GamePrefs.SetUnlockedTheme( theme );
                GamePrefs.Flush();
            }
        }
    }
}
