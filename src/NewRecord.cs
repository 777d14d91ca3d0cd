/*
 * Plays a one-shot new-record banner: a strip grows vertically, an image slides in from the left,
 * a sound plays, then the image slides off right and the strip collapses. Awake sets the hidden
 * start pose, and the completion callback restores that pose and hides both objects so the banner
 * can run again.
 */
using DG.Tweening;
using QUADETRA.QUADETRAUtils;
using QUADETRA.QUADETRAUtils.C_Sharp.mod001;
using UnityEngine;
using UnityEngine.UI;

public class NewRecord : MonoBehaviour
{


    [SerializeField]
    private RectTransform strip;
    [SerializeField]
    private Image newRecordImage;
    private Sequence newRecordSeq;

    private void Awake()
    {
        strip.transform.localScale = new Vector3(1f, 0f, 1f);

        newRecordImage.transform.localPosition = new Vector3(-2000f, 10f, 0f);
    }

    public void ActivateNewRecord()
    {
        strip.gameObject.SetActive(true);
        newRecordImage.gameObject.SetActive(true);
        this.newRecordSeq = DOTween.Sequence();
        // Timeline: strip grows 0 to 0.6 s, image slides in 0.6 to 1.6 s, sound at 1.2 s,
        // slide-out inserted at 2.5 to 3.5 s, so the appended collapse runs 3.5 to 3.8 s.
        this.newRecordSeq.Append(strip.transform.DOScaleY(1f, 0.6f).SetEase(Ease.OutQuad)).
            Append(newRecordImage.transform.DOLocalMoveX(0f, 1f, false).SetEase(Ease.OutQuad)).
            InsertCallback(1.2f, delegate ()
            {
                SingletonGO<SoundManager>.Instance.PlaySound(SingletonGO<SoundManager>.Instance.newRecord);
            }).
            Insert(2.5f, newRecordImage.transform.DOLocalMoveX(2000f, 1f, false).SetEase(Ease.InQuad)).
            Append(strip.transform.DOScaleY(0f, 0.3f).SetEase(Ease.InQuad)).
            OnComplete(delegate ()
            {
                strip.transform.localScale = new Vector3(1f, 0f, 1f);

                newRecordImage.transform.localPosition = new Vector3(-2000f, 10f, 0f);
                strip.gameObject.SetActive(false);
                newRecordImage.gameObject.SetActive(false);
            });
    }


}
