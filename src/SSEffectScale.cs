/*
 * Each frame, sets a uniform scale from the shared SSManager's skin distance and slider minimum
 * distance. Awake must first record the starting scale and pick the region divisor.
 */
using UnityEngine;
using QUADETRA.QUADETRAUtils;

public class SSEffectScale : MonoBehaviour
{
	public enum SSEffectRegion
	{
		Full,
		Half,
		Quarter
	}
	public SSEffectRegion	SSEffect_Region;

	public float			SSEffect_MinimumScale;			

	private int 			SSEffect_RegionFactor;

	private Vector3     	SSEffect_OriginalScale;		

	void Awake()
	{
		SSEffect_OriginalScale = transform.localScale;
		SetRegion();
	}

	void SetRegion()
	{
		switch( SSEffect_Region )
		{
		case SSEffectRegion.Full:
			SSEffect_RegionFactor = 2;
			break;
		case SSEffectRegion.Half:
			SSEffect_RegionFactor = 4;
			break;
		case SSEffectRegion.Quarter:
			SSEffect_RegionFactor = 8;
			break;
		}
	}

	void Update () 
	{
		ClampScale();
	}

	void ClampScale()
	{
		// Example: min distance 100, skin distance 40, Half region gives 100/(40/4)=10, clamped to
		// an original scale of 1, so a minimum scale of 0.5 yields 0.5.
		float scale = Mathf.Clamp(Mathf.Abs(SingletonGO<SSManager>.Instance.SS_SliderInfo.SS_SliderHolder.SSSlider_MinDistance) / (SingletonGO<SSManager>.Instance.SS_SkinDistance / SSEffect_RegionFactor), SSEffect_MinimumScale, SSEffect_OriginalScale.x);
		scale = Mathf.Abs( SSEffect_MinimumScale / scale);
		transform.localScale = new Vector3( scale, scale , scale );
	}
}
