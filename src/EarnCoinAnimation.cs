/*
 * Plays a one-shot coin burst effect with DOTween. The object starts hidden; ActivateAnimation
 * shows it at its parent's origin with a random size and spin, flies it outward, then shrinks it
 * to zero. Disable stops that sequence and hides the object again.
 */
using UnityEngine;
using DG.Tweening;
using QUADETRA;

public class EarnCoinAnimation : MonoBehaviour
{
	private Sequence earnCoinSeq;

	void Awake()
	{
		gameObject.SetActive(false);
	}

	public void ActivateAnimation()
	{
		gameObject.SetActive(true);
		transform.localPosition = Vector3.zero;
		float scaleValue = Random.Range(1.2f, 1.5f);
		transform.localScale = new Vector3(scaleValue, scaleValue, scaleValue);
		transform.localRotation = Quaternion.Euler(new Vector3(0, 0, Random.Range(0f, 360f)));

		float moveTime = Random.Range(0.3f, 0.5f);

		// The integer Random.Range excludes its upper bound, so this yields 0 or 1, and 0 becomes
		// -1 to give a random sign.
		int sideDirection = Random.Range(0, 2);
		if (sideDirection == 0)
		{
			sideDirection = -1;
		}

		int yUpDirection = Random.Range(0, 2);
		if (yUpDirection == 0)
		{
			yUpDirection = -1;
		}

		// With sideDirection -1 and an x roll of 200, the coin ends 200 units left of its start.
		Vector3 moveEndpoint = new Vector3(Random.Range(50f, 450f) * sideDirection, Random.Range(100f, 1000f) * yUpDirection, 0);

		earnCoinSeq = DOTween.Sequence();
		earnCoinSeq.Append(transform.DOLocalMove(moveEndpoint, moveTime).SetEase(Ease.OutQuad));
		earnCoinSeq.Append(transform.DOScale(0f, 0.37f).SetEase(Ease.InQuad).SetDelay(Random.Range(0.1f, 0.2f)));
	}

	public void Disable()
	{
		earnCoinSeq.Kill(false);
		gameObject.SetActive(false);
	}
}
