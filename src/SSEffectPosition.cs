/*
 * Shifts the object along local x each frame, away from its starting position by up to
 * SSEffect_MoveAmount, based on how far the closest skin is from the slider's center. The
 * direction depends on which side of the slider holder the current skin lies. Awake stores the
 * starting position and picks the region factor once; y and z keep their current values.
 */
using UnityEngine;
using QUADETRA.QUADETRAUtils;

public class SSEffectPosition : MonoBehaviour
{
    public enum SSEffectRegion
    {
        Full,
        Half,
        Quarter
    }
    public SSEffectRegion SSEffect_Region;
    public float SSEffect_MoveAmount;

    /// <summary>
    /// Set to 0.2, 0.4 or 0.8; a larger factor shrinks the ratio below and so increases the offset
    /// at a given distance.
    /// </summary>
    private float SSEffect_RegionFactor;
    private Vector3 SSEffect_OriginalPosition;


    private void Awake()
    {
        SSEffect_OriginalPosition = transform.localPosition;
        SetRegion();
    }

    private void SetRegion()
    {
        switch (SSEffect_Region)
        {
            case SSEffectRegion.Full:
                SSEffect_RegionFactor = .2f;
                break;
            case SSEffectRegion.Half:
                SSEffect_RegionFactor = .4f;
                break;
            case SSEffectRegion.Quarter:
                SSEffect_RegionFactor = .8f;
                break;
        }
    }

    void Update()
    {
        ClampPosition();
    }

    private void ClampPosition()
    {
        // Example: SS_SkinDistance 400 with Full (0.2) gives 2000. A min distance of 1000 gives a
        // ratio of 2, so with MoveAmount 5 the offset is 5 - 2 = 3. As the min distance approaches
        // 0, the ratio grows (float division by zero gives Infinity), clamps to MoveAmount, and
        // the offset becomes 0, leaving the object at its original x when a skin is centered.
        float offset = Mathf.Clamp((SingletonGO<SSManager>.Instance.SS_SkinDistance / SSEffect_RegionFactor) / Mathf.Abs(SingletonGO<SSManager>.Instance.SS_SliderInfo.SS_SliderHolder.SSSlider_MinDistance), 0f, SSEffect_MoveAmount);
        offset = SSEffect_MoveAmount - offset;
        // The sign follows which side of the slider's center the current skin is on.
        if (SingletonGO<SSManager>.Instance.SS_SkinsIndex[SingletonGO<SSManager>.Instance.SS_CurrentSkinIndex].position.x < SingletonGO<SSManager>.Instance.SS_SliderInfo.SS_SliderHolder.transform.position.x)
        {
            transform.localPosition = new Vector3(SSEffect_OriginalPosition.x - offset, transform.localPosition.y, transform.localPosition.z);
        }
        else
        {
            transform.localPosition = new Vector3(SSEffect_OriginalPosition.x + offset, transform.localPosition.y, transform.localPosition.z);
        }
    }
}
