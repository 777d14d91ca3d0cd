using UnityEngine;
using QUADETRA.QUADETRAUtils;

public class SSEffectRotation : MonoBehaviour 
{
	public enum SSEffectRegion
	{
		Full,
		Half,
		Quarter
	}
	public SSEffectRegion	SSEffect_Region;

	public float 			SSEffect_RotationAmount;

	private float 			SSEffect_RegionFactor;

	private Quaternion     	SSEffect_OriginalRotation;

	void Awake()
	{
		SSEffect_OriginalRotation = transform.localRotation;
		SetRegion();
	}

	void SetRegion()
	{
		switch( SSEffect_Region )
		{
		case SSEffectRegion.Full:
			SSEffect_RegionFactor = 0.2f;
			break;
		case SSEffectRegion.Half:
			SSEffect_RegionFactor = 0.4f;
			break;
		case SSEffectRegion.Quarter:
			SSEffect_RegionFactor = 0.8f;
			break;
		}
	}

	/// <summary>
	/// Tilt is zero while the skin sits at the centre and grows to the full amount as it moves away. Example:
	/// factor 0.2, min distance 100, distance 10 gives 0.5, so an amount of 15 leaves 14.5 degrees.
	/// </summary>
	void Update () 
	{
		ClampRotation();
	}

	void ClampRotation()
	{
		float tilt = Mathf.Clamp( SingletonGO<SSManager>.Instance.SS_SkinDistance / SSEffect_RegionFactor / Mathf.Abs(SingletonGO<SSManager>.Instance.SS_SliderInfo.SS_SliderHolder.SSSlider_MinDistance), 0, SSEffect_RotationAmount );
		tilt = SSEffect_RotationAmount - tilt;
		// The tilt flips direction depending on which side of the slider's center the current skin's x lies.
		if( SingletonGO<SSManager>.Instance.SS_SkinsIndex[ SingletonGO<SSManager>.Instance.SS_CurrentSkinIndex ].position.x < SingletonGO<SSManager>.Instance.SS_SliderInfo.SS_SliderHolder.transform.position.x )
		{
			transform.localRotation = Quaternion.Euler( 0, 0, -tilt );
		}
		else
		{
			transform.localRotation = Quaternion.Euler( 0, 0, tilt );
		}
	}
}
