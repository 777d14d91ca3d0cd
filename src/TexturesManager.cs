/*
 * Holds inspector-assigned materials and lighting values for each game theme. SetShaders reads the
 * current theme from the GameManager singleton and copies the matching cliff, plane and coin
 * materials and light colour and intensity into cached fields. The getters only return those
 * cached values, so SetShaders must run before any getter is used. Otherwise the getters return
 * null materials and default colour and intensity.
 */
using UnityEngine;
using QUADETRA;
using QUADETRAUtils = QUADETRA.QUADETRAUtils;

public class TexturesManager : MonoBehaviour
{
	/// <summary>
	/// Set in Awake; if several instances exist, the last one to wake is kept.
	/// </summary>
	public static TexturesManager instance;

	public Material cliff_Disco;
	public Material cliff_Desert;
	public Material cliff_Snow;
	public Material cliff_Candy;
	public Material cliff_Robot;

	public Material plane_Disco;
	public Material plane_Desert;
	public Material plane_Snow;
	public Material plane_Candy;
	public Material plane_Robot;

	public Material coin_Disco;
	public Material coin_Desert;
	public Material coin_Snow;
	public Material coin_Candy;
	public Material coin_Robot;

	private static Color32 DESERT_LIGHT =	new Color32(255, 233, 178, 255);
	private static Color32 SNOW_LIGHT =		new Color32(208, 208, 208, 255);
	private static Color32 DISCO_LIGHT =	new Color32(96, 130, 202, 255);
	private static Color32 CANDY_LIGHT =	new Color32(255, 225, 225, 255);
	private static Color32 ROBOT_LIGHT =	new Color32(203, 144, 255, 255);

	private const float DESERT_LIGHT_INTENSITY =	1.2f;
	private const float SNOW_LIGHT_INTENSITY =		1.2f;
	private const float DISCO_LIGHT_INTENSITY =		1.2f;
	private const float CANDY_LIGHT_INTENSITY =		1.2f;
	/// <summary>
	/// Robot is the only theme whose light intensity is not 1.2.
	/// </summary>
	private const float ROBOT_LIGHT_INTENSITY =		1.3f;

	/// <summary>
	/// These fields hold the result of the most recent SetShaders call and are shared by all the
	/// getters.
	/// </summary>
	private Material currCliffMaterial;
	private Material currPlaneMaterial;
	private Material currCoinMaterial;
	private Color32 currLightColor;
	private float currLightIntensity;

	void Awake()
	{
		instance = this;
	}

	public void SetShaders()
	{
		// A theme with no matching case leaves every cached value as it was.
		switch (QUADETRAUtils.SingletonGO<GameManager>.Instance.GetTheme())
		{
		case GameManager.GameTheme.Disco:
			currCliffMaterial = cliff_Disco;
			currPlaneMaterial = plane_Disco;
			currCoinMaterial = coin_Disco;
			currLightColor = DISCO_LIGHT;
			currLightIntensity = DISCO_LIGHT_INTENSITY;
			break;
		case GameManager.GameTheme.Desert:
			currCliffMaterial = cliff_Desert;
			currPlaneMaterial = plane_Desert;
			currCoinMaterial = coin_Desert;
			currLightColor = DESERT_LIGHT;
			currLightIntensity = DESERT_LIGHT_INTENSITY;
			break;
		case GameManager.GameTheme.Snow:
			currCliffMaterial = cliff_Snow;
			currPlaneMaterial = plane_Snow;
			currCoinMaterial = coin_Snow;
			currLightColor = SNOW_LIGHT;
			currLightIntensity = SNOW_LIGHT_INTENSITY;
			break;
		case GameManager.GameTheme.Candy:
			currCliffMaterial = cliff_Candy;
			currPlaneMaterial = plane_Candy;
			currCoinMaterial = coin_Candy;
			currLightColor = CANDY_LIGHT;
			currLightIntensity = CANDY_LIGHT_INTENSITY;
			break;
		case GameManager.GameTheme.Robot:
			currCliffMaterial = cliff_Robot;
			currPlaneMaterial = plane_Robot;
			currCoinMaterial = coin_Robot;
			currLightColor = ROBOT_LIGHT;
			currLightIntensity = ROBOT_LIGHT_INTENSITY;
			break;
		}
	}

	public Material GetCliffMaterial()
	{
		return currCliffMaterial;
	}

	public Material GetPlaneMaterial()
	{
		return currPlaneMaterial;
	}

	public Material GetCoinMaterial()
	{
		return currCoinMaterial;
	}

	/// <summary>
	/// Before SetShaders has run, this returns the default Color32, which is all zeros.
	/// </summary>
	public Color32 GetLightColor()
	{
		return currLightColor;
	}

	public float GetLightIntensity()
	{
		return currLightIntensity;
	}
}
