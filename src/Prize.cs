/*
 * Controls one physics-driven prize inside the machine. It starts kinematic, is released into
 * physics, and is pushed by random forces while the machine shakes and when the prize is revealed.
 * ResetPrize restores its captured pose and makes it kinematic again.
 */
using UnityEngine;

public class Prize : MonoBehaviour {

    private Vector3 originalScale, originalPos;
    private Rigidbody prizeBody;


    private void Awake() {
        originalPos = transform.localPosition;
        originalScale = transform.localScale;
        prizeBody = GetComponent<Rigidbody>();
        prizeBody.isKinematic = true;
    }

    public void ActivatePrize() {
        prizeBody.isKinematic = false;
    }

    /// <summary>
    /// The random first delay of 0 to 0.5 s staggers the prizes, so the one-second pushes are not
    /// all applied together.
    /// </summary>
    public void ActivatePrizeShake() {
        prizeBody.isKinematic = false;
        float firstShakeDelay = Random.Range(0f, 0.5f);
        InvokeRepeating("DoPrizeShake", firstShakeDelay, 1f);
    }

    private void DoPrizeShake() {
        // With integers the upper bound is exclusive, so this gives 0 or 1, and 0 is then turned
        // into -1 to pick a side. For example, -1 and 4500 give an X force of -4500.
        int leftOrRight = Random.Range(0, 2);
        if(leftOrRight == 0)
            leftOrRight = -1;
        // Always pushes upward, by 1000 to 2000, while the sideways push is 4000 to 5000 in either
        // direction.
        prizeBody.AddForce(new Vector3(Random.Range(4000, 5000) * leftOrRight, Random.Range(1000, 2000), 0), ForceMode.Acceleration);
    }

    public void DisablePrizeShake() {
        // CancelInvoke uses the same name string as InvokeRepeating, so both must change together.
        CancelInvoke("DoPrizeShake");
    }

    public void DoPrizeExplosion() {
        prizeBody.AddForce(new Vector3(Random.Range(-5000, 5000), Random.Range(-2000, 2000), 0), ForceMode.Acceleration);
    }

    public void ResetPrize() {
        // Becomes kinematic and loses its velocity before it is moved back, so no leftover motion
        // carries over into the next play.
        prizeBody.isKinematic = true;
        prizeBody.velocity = Vector3.zero;
        transform.localPosition = originalPos;
        transform.localScale = originalScale;
    }

}
