/*
 * Keeps one weather object per theme. Awake sets the static Instance and hides all five objects.
 * ActivateCurrWeather hides the previous object and shows the one for GameManager's current theme.
 * It remembers that object in currWeather so the next call or DisableCurrWeather can hide it.
 */
using QUADETRA.QUADETRAUtils;
using UnityEngine;

/// <summary>
/// One weather object per theme; only the current theme's is shown.
/// </summary>
public class WeatherManager : MonoBehaviour
{
    public static WeatherManager Instance;

    public GameObject snowWeather;
    public GameObject desertWeather;
    public GameObject discoWeather;
    public GameObject candyWeather;
    public GameObject robotWeather;

    private GameObject currWeather;

    private void Awake()
    {
        Instance = this;
        snowWeather.SetActive(false);
        desertWeather.SetActive(false);
        discoWeather.SetActive(false);
        candyWeather.SetActive(false);
        robotWeather.SetActive(false);
    }

    /// <summary>
    /// Shows the weather of the current theme, hiding the one shown before.
    /// </summary>
    public void ActivateCurrWeather()
    {
        DisableCurrWeather();
        switch (SingletonGO<GameManager>.Instance.GetTheme())
        {
            case GameManager.GameTheme.Snow: currWeather = snowWeather; break;
            case GameManager.GameTheme.Desert: currWeather = desertWeather; break;
            case GameManager.GameTheme.Disco: currWeather = discoWeather; break;
            case GameManager.GameTheme.Candy: currWeather = candyWeather; break;
            case GameManager.GameTheme.Robot: currWeather = robotWeather; break;
        }
        // When the theme matches no case, currWeather still holds the previous object, which was
        // just hidden and is shown again here.
        currWeather.SetActive(true);
    }

    public void DisableCurrWeather()
    {
        if (currWeather != null)
        {
            currWeather.SetActive(false);
        }
    }
}
