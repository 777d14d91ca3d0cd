/*
 * Runs the prize machine: it charges for a play, animates the machine, reveals the raffled prize,
 * and resets for another try. ActivateGrabMachineAnimation starts a chain that runs in a fixed
 * order. It deducts 500 coins and shakes the machine for two seconds, then StopShake calls
 * OpenDoor, whose tween completion calls DoPrizeAnimation. The reveal happens in a DOTween
 * callback while the white overlay is fully opaque. isAnimating is true from the coin charge until
 * that callback runs. ResetGrabMachine restores the transforms captured in Awake and the Prize
 * pieces under it.
 */
using UnityEngine;
using DG.Tweening;
using QUADETRA.QUADETRAUtils;
using UnityEngine.UI;

public class GrabMachineAnimation : MonoBehaviour {

    private Tweener machineShakeTween, machineDoorTween;
    private Sequence machineThePrizeSeq;

    public GameObject machine, machineDoor, machineThePrize;
    public RawImage machineWhiteBG;
    public Prize[] machinePrizeArr;
    public Text prizeTitleText, prizeRarityText, prizeExistenceText;
    public Text coinsText;
    public Button prizePlayButton, prizeCameraButton, prizeRaffleButton, prizeExitButton, prizeTryAgainButton;

    private Vector3 machineOriginalPos, machineDoorOriginalRot, machinePrizeOriginalPos;
    private Vector3 machinePrizeOriginalScale;
    public Sprite tryAgainGrey, tryAgainActive;


    public bool isAnimating;


    /// <summary>
    /// Captures the starting transforms before any tween moves them, so ResetGrabMachine and
    /// StopShake can snap everything back.
    /// </summary>
    private void Awake() {
        machineOriginalPos = machine.transform.localPosition;
        machineDoorOriginalRot = machineDoor.transform.localRotation.eulerAngles;
        machinePrizeOriginalPos = machineThePrize.transform.localPosition;
        machinePrizeOriginalScale = machineThePrize.transform.localScale;

        prizeTitleText.enabled = false;
        prizeRarityText.enabled = false;
        prizeExistenceText.enabled = false;
        prizePlayButton.gameObject.SetActive(false);
        prizeCameraButton.gameObject.SetActive(false);
        prizeTryAgainButton.gameObject.SetActive(false);

        isAnimating = false;
    }

    /// <summary>
    /// Prepares the idle screen: it shows the raffle and exit buttons, shows the current coin
    /// balance, and makes each Prize body dynamic so the pieces settle under physics.
    /// </summary>
    public void Activate() {
        isAnimating = false;

        coinsText.text = GamePrefs.GetCoins().ToString();

        prizeRaffleButton.gameObject.SetActive(true);
        prizeExitButton.gameObject.SetActive(true);

        foreach (Prize prize in machinePrizeArr) {
            prize.ActivatePrize();
        }
    }

    /// <summary>
    /// Starts a paid play. For example, with 1200 coins it saves 700, refreshes the shared coin
    /// display, and shows 700 here. The raffle and exit buttons are hidden so the play cannot be
    /// restarted or left midway.
    /// </summary>
    public void ActivateGrabMachineAnimation() {
        isAnimating = true;

        int prevCoins = GamePrefs.GetCoins();
        int newCoins = prevCoins - 500;

        GamePrefs.SetCoins(newCoins);

        CollectablesManager.Instance.RefreshCoins();

        coinsText.text = newCoins.ToString();

        prizeRaffleButton.gameObject.SetActive(false);
        prizeExitButton.gameObject.SetActive(false);

        SoundManager.Instance.PlaySound(SoundManager.Instance.Prize_CoinInsert);

        SoundManager.Instance.PlaySound(SoundManager.Instance.Prize_MachineShake);
        // Moves the machine by 50,50 and back every 0.05 s. Loops of -1 repeat forever, so only
        // the Kill in StopShake ends it.
        machineShakeTween = machine.transform.DOBlendableLocalMoveBy(new Vector3(50, 50, 0), 0.05f).SetEase(Ease.Linear).SetLoops(-1, LoopType.Yoyo);
        foreach (Prize prize in machinePrizeArr) {
            prize.ActivatePrizeShake();
        }

        // Invoke looks the method up by its name string, so renaming StopShake would stop the
        // sequence here without a compile error.
        Invoke("StopShake", 2f);
    }

    /// <summary>
    /// Returns the machine, door and prize to their captured pose and hides the result UI, ready
    /// for another play.
    /// </summary>
    public void ResetGrabMachine() {
        machine.transform.localPosition = machineOriginalPos;
        machineDoor.transform.localRotation = Quaternion.Euler(machineDoorOriginalRot);
        machineThePrize.transform.localPosition = machinePrizeOriginalPos;
        machineThePrize.transform.localScale = machinePrizeOriginalScale;

        prizeTitleText.enabled = false;
        prizeRarityText.enabled = false;
        prizeExistenceText.enabled = false;
        prizePlayButton.gameObject.SetActive(false);
        prizeCameraButton.gameObject.SetActive(false);
        prizeTryAgainButton.gameObject.SetActive(false);

        machine.SetActive(true);
        machineThePrize.SetActive(true);

        foreach (Prize prize in machinePrizeArr) {
            prize.ResetPrize();
        }

        isAnimating = false;
    }

    private void StopShake() {
        machineShakeTween.Kill();

        // The yoyo can be stopped partway through an offset, so the position is set back
        // explicitly.
        machine.transform.localPosition = machineOriginalPos;

        foreach (Prize prize in machinePrizeArr) {
            prize.DisablePrizeShake();
        }

        OpenDoor();
    }

    private void OpenDoor() {
        SoundManager.Instance.PlaySound(SoundManager.Instance.Prize_PrizeAppears);
        // Swings the door to -120 degrees on X over 0.5 s and only then starts the prize reveal.
        machineDoorTween = machineDoor.transform.DOLocalRotate(new Vector3(-120f, 0f, 0f), 0.5f).SetEase(Ease.OutQuad).OnComplete(
            () => {
                DoPrizeAnimation();
            }
        );
    }

    private void DoPrizeAnimation() {

        machineThePrizeSeq = DOTween.Sequence();

        // The prize scales to 220 while moving to z 745 over 1 s, shakes for 0.75 s, and then the
        // white overlay fades in over 0.1 s. The result is set up in that fade's callback, hidden
        // behind the white, and the final Append fades the overlay back out.
        machineThePrizeSeq.Append(machineThePrize.transform.DOScale(220, 1).SetEase(Ease.OutQuad))
            .Join(machineThePrize.transform.DOLocalMove(new Vector3(0, 0, 745), 1).SetEase(Ease.OutQuad))
            .Append(machineThePrize.transform.DOShakePosition(0.75f, 30, 50, 90))
            .Append(machineWhiteBG.DOFade(1, 0.1f).OnComplete(
            () => {
                isAnimating = false;
                SoundManager.Instance.PlaySound(SoundManager.Instance.Prize_WinPrize);
                machine.SetActive(false);
                machineThePrize.SetActive(false);

                foreach(Prize prize in machinePrizeArr) {
                    prize.DoPrizeExplosion();
                }

                // RaffleMachine must run before GetCurrPrize and IsCurrPrizeNew so that both
                // report this play's outcome.
                PrizeMachineManager.Instance.RaffleMachine();

                var raffledPrize = PrizeMachineManager.Instance.GetCurrPrize();
                var isNewPrize = PrizeMachineManager.Instance.IsCurrPrizeNew();

                prizeTitleText.enabled = true;
                prizeRarityText.enabled = true;
                prizeExistenceText.enabled = true;

                // Turns the identifier's enum name into spaced words for the title.
                prizeTitleText.text = AddSpaceToString.AddSpacesToSentence(raffledPrize.identifier.ToString(), true);
                prizeRarityText.text = raffledPrize.rarity.ToString();
                if(isNewPrize) {
                    prizeExistenceText.text = "NEW!";
                } else {
                    prizeExistenceText.text = "TRY AGAIN";
                }

                prizePlayButton.gameObject.SetActive(true);
                prizeCameraButton.gameObject.SetActive(true);
                prizeExitButton.gameObject.SetActive(true);
                prizeRaffleButton.gameObject.SetActive(false);
                prizeTryAgainButton.gameObject.SetActive(true);

                bool allSkinsOwned = SingletonGO<SSManager>.Instance.AreAllSkinsOwned();
                // Reads the balance already reduced by this play's 500.
                bool hasEnoughCoins = GamePrefs.GetCoins() >= 500;

                // Try Again works only while some skin is still unowned and at least 500 coins
                // remain. Otherwise the Button component is disabled and shown with the grey
                // sprite.
                if(!allSkinsOwned && hasEnoughCoins) {
                    prizeTryAgainButton.enabled = true;
                    prizeTryAgainButton.GetComponent<Image>().sprite = tryAgainActive;
                } else {
                    prizeTryAgainButton.enabled = false;
                    prizeTryAgainButton.GetComponent<Image>().sprite = tryAgainGrey;
                }
            }
        )).Append(machineWhiteBG.DOFade(0, 0.1f));


    }


}
