using System.Collections.Generic;
using QUADETRA.QUADETRAUtils;
using UnityEngine;

/// <summary>
/// Starts runs and ends them: picks the theme, dresses the scene for it, and shows the game-over screens.
/// </summary>
public class GameManager : SingletonGO<GameManager>
{
    public enum GameTheme { Snow, Desert, Disco, Candy, Robot }

    public Gameover GameoverScript;
    public GameUI GameUIScript;
    public PlayerManager PlayerManagerScript;
    public SkinStore SkinStoreScript;
    public Transition TransitionScript;
    public PleaseWait PleaseWaitScript;
    public NewRecord NewRecordScript;

    public Light sceneLight;
    public Renderer cliffRenderer;
    public Renderer planeRenderer;
    public Renderer coinRenderer;

    public bool newBest;

    private GameTheme currTheme = GameTheme.Snow;

    /// <summary>
    /// A first launch turns sound on and unlocks the Snow theme.
    /// </summary>
    private void Awake()
    {
        if (!GamePrefs.GetFirstLaunch())
        {
            GamePrefs.SetFirstLaunch();
            GamePrefs.SetSound(true);
            GamePrefs.SetUnlockedTheme(GameTheme.Snow);
            GamePrefs.Flush();
        }
    }

    private void Start()
    {
        IAPPricesData.Init();
        GameUIScript.FirstSessionBestScoreAnimation();
        // Later runs keep the rider that the store or the prize machine set before their fade.
        PlayerManagerScript.SetPlayer(SingletonGO<SSManager>.Instance.GetActiveSkinIndex());
        ResetGame();
    }

    public GameTheme GetTheme()
    {
        return currTheme;
    }

    /// <summary>
    /// A new run in a random unlocked theme (Snow when none is), with the active skin's character.
    /// </summary>
    public void ResetGame()
    {
        List<string> unlocked = GamePrefs.GetUnlockedThemes();
        currTheme = unlocked.Count > 0 ? (GameTheme)System.Enum.Parse(typeof(GameTheme), unlocked[Random.Range(0, unlocked.Count)]) : GameTheme.Snow;

        TexturesManager textures = TexturesManager.instance;
        textures.SetShaders();
        sceneLight.color = textures.GetLightColor();
        sceneLight.intensity = textures.GetLightIntensity();
        cliffRenderer.material = textures.GetCliffMaterial();
        planeRenderer.material = textures.GetPlaneMaterial();
        coinRenderer.material = textures.GetCoinMaterial();

        WeatherManager.Instance.ActivateCurrWeather();
        GameoverScript.DisableGameover();
        StripManager.Instance.ResetStrips();

        newBest = false;
        GameUIScript.ActivateGameUI();
        GameUIScript.Reset();
        GameUIScript.UpdateScoreText(0);
        GameUIScript.UpdateBestScoreText();

        PlayerManagerScript.StartRun();
    }

    /// <summary>
    /// Called by the player when a run crashes, with the distance reached in metres.
    /// </summary>
    public void GameOver(int score)
    {
        newBest = score > GamePrefs.GetBest();
        if (newBest)
        {
            GamePrefs.SetBest(score);
        }

        GameUIScript.DoGameover();
        GameoverScript.ActivateGameover();
        if (newBest)
        {
            NewRecordScript.ActivateNewRecord();
        }
        StripManager.Instance.ActivateStrips();
        GamePrefs.Flush();
    }
}
