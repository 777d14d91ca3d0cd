/*
 * Screen wrapper around the skin store manager: opening it shows the store and hides weather,
 * transition and game UI, and closing restores them. Awake initializes and deactivates the
 * manager's store and hides this object, so the screen starts closed. While enabled it listens for
 * swipes, refreshing the owned count and choosing between play and camera buttons for an owned
 * skin and a priced buy button for any other.
 */
using QUADETRA.QUADETRAUtils;
using UnityEngine;
using UnityEngine.UI;

public class SkinStore : MonoBehaviour
{
    public RawImage background;
    public Text skinsAmountText;
    public Button playButton;
    public Button cameraButton;
    public Button buyButton;
    public Text buyButtonPriceText;
    public bool isActive;

    private void Awake()
    {
        SingletonGO<SSManager>.Instance.InitSkinStore();
        SingletonGO<SSManager>.Instance.DeactivateSkinStore();
        gameObject.SetActive(false);
    }

    private void OnEnable()
    {
        // Subscribing here and removing in OnDisable keeps SetButtons from running while the
        // screen is hidden and avoids a second subscription when it reopens.
        SSManager.onSwiped += SetButtons;
    }

    private void OnDisable()
    {
        SSManager.onSwiped -= SetButtons;
    }

    public void ActivateSkinStore()
    {
        // Activated first, so OnEnable has subscribed to swipes before the manager's store is
        // activated below.
        gameObject.SetActive(true);

        WeatherManager.Instance.DisableCurrWeather();
        SingletonGO<GameManager>.Instance.TransitionScript.DisableTransition();
        SingletonGO<GameManager>.Instance.GameUIScript.DisableGameUI();

        skinsAmountText.text = SingletonGO<SSManager>.Instance.GetOwnedSkins();
        background.gameObject.SetActive(true);
        SingletonGO<SSManager>.Instance.ActivateSkinStore();
        isActive = true;
    }

    public void DisableSkinStore()
    {
        background.gameObject.SetActive(false);
        SingletonGO<SSManager>.Instance.DeactivateSkinStore();

        WeatherManager.Instance.ActivateCurrWeather();
        SingletonGO<GameManager>.Instance.TransitionScript.ActivateTransition();
        SingletonGO<GameManager>.Instance.GameUIScript.ActivateGameUI();

        gameObject.SetActive(false);
        isActive = false;
    }

    private void SetButtons()
    {

        SingletonGO<SoundManager>.Instance.PlaySound(SingletonGO<SoundManager>.Instance.Store_Swipe);
        skinsAmountText.text = SingletonGO<SSManager>.Instance.GetOwnedSkins();

        // Both the game object and the Button component are toggled, so a hidden button is also
        // non-interactive.
        if (SingletonGO<SSManager>.Instance.IsSkinOwned())
        {
            playButton.gameObject.SetActive(true);
            cameraButton.gameObject.SetActive(true);
            buyButton.gameObject.SetActive(false);
            playButton.enabled = true;
            cameraButton.enabled = true;
            buyButton.enabled = false;
        }
        else
        {
            playButton.gameObject.SetActive(false);
            cameraButton.gameObject.SetActive(false);
            buyButton.gameObject.SetActive(true);
            playButton.enabled = false;
            cameraButton.enabled = false;
            buyButton.enabled = true;
            // The price is read from the skinsOrder entry at the manager's current skin index.
            buyButtonPriceText.text = SingletonGO<SSManager>.Instance.skinsOrder[SingletonGO<SSManager>.Instance.SS_CurrentSkinIndex].priceString;
        }
    }

    private void Update()
    {
        if (Input.GetKeyDown(KeyCode.Escape) && isActive)
        {
            DisableSkinStore();
        }
    }
}
