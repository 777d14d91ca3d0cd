using UnityEngine;
using QUADETRA.QUADETRAUtils;
using System.Collections.Generic;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using QUADETRA.QUADETRAExtendedPlayerPrefs;

#if UNITY_5_5_OR_NEWER
using UnityEngine.Profiling;
#endif

public class SSManager : SingletonGO<SSManager>{

	#region PUBLIC_VARIABLES
	public bool SS_DefaultSkinsScaleTween = false;
	/// <summary>
	/// How the skins are stored in the preferences: by their title (SkinsInitType.Name) or by their skin index (SkinsInitType.Index).
	/// </summary>
	public SkinsInitType skinsInitType;
	public enum SkinsInitType
	{
		Name,
		Index
	}
	/// <summary>
	/// The Camera for the store.
	/// </summary>
	public Camera SS_Camera;
	public enum CameraType{ Orthographic, Perspective };
	public CameraType cameraType;
	/// <summary>
	/// The Gameobject's name must match the scene's name
	/// </summary>
	public GameObject SS_Holder;
	public enum SSVisualMode{ Visual2D, Visaul3D }; /** IF YOU ARE PLANNING TO USE BOTH DROP-DOWN LISTS. YOU NEED TO MAKE SURE RESPECTIVE CANVAS IS USING THE SAME REFERENCE RESOLUTION */
	/// <summary>
	/// The visual mode for the store. If 2D, the skin will look just like a common 2D UI panel, if 3D, there will be a mask applied in front of the skins in order to see the correct visualization
	/// </summary>
	public SSVisualMode SS_VisualMode;
	public enum SSDragType
	{
		Constrained,
		Free
	}
	public enum SSIntertiaType
	{
		None,
		Low,
		Medium,
		High
	}
	public enum SSPivotType
	{
		Center,
		Top,
		Bottom,
		Left,
		Right
	}
	public enum SSVelocityThreshold
	{
		LowSpeed,
		MediumSpeed,
		HighSpeed
	}
	[System.Serializable]
	public struct SSSliderInfo
	{
		/// <summary>
		/// The gameobject that contains the SSSlider component.
		/// </summary>
		public SSSlider SS_SliderHolder;
		/// <summary>
		/// This variable specifies how the slider calculates the coordinates of the drags in the viewport.
		/// </summary>
		public SSSlider.SSSlider_PlaneTypes SS_PlaneType;
		/// <summary>
		/// The panel where the skins will be instantiated and dragged.
		/// </summary>
		public RectTransform SS_SliderPanel;
		/// <summary>
		/// The speed of the slider. If you set this variable at a value of 1, then the slider will be “glued” to the skin in the viewport. The higher the value the faster the slider moves, leaving the skins in their respective place. If you want to make it slower, then set this variable at a value between 2-4.
		/// </summary>
		public int SS_SliderLerpSpeed;
		/// <summary>
		/// Choose how the panel will react towards the mouse / finger drag. If you want the panel to only drag a fixed amount of skins, then select Constrained. If you want the skin to be dragged until its no longer visible, then select Free.
		/// </summary>
		public SSDragType SS_SliderDragType;
		public SSVelocityThreshold SS_VelocityThreshold;
		/// <summary>
		/// Choose how the slider will react to when you release the panel with a certain amount of speed. Choose None for the panel to always stop without inertia when released from a drag, or choose either Low, Medium or High for the skins to slide a bit before being dragged to its centered position.
		/// </summary>
		public SSIntertiaType SS_SliderInertia;
		/// <summary>
		/// If 3D Mode is activated, you can activate this option. Basically, DURING the skin transition animation, you cannot touch the panel. If you allow the user to pass around while its moving, it may lead into weird a behaviors. When this variable is true, you cannot move the panel while it's moving. If you check false, then you may be allow to drag the panel while its moving.
		/// </summary>
		public bool SS_SliderLockedMode;
		/// <summary>
		/// The pivot of the skins. Note that we are modifying the pivot and not the anchor.
		/// </summary>
		public SSPivotType SS_PivotType;
		/// <summary>
		/// The clickzone percentage regards to the panel's width.
		/// </summary>
		[Range(0f, 1f)]
		public float SS_ClickabilityZonePercentage;
	}
	public SSSliderInfo SS_SliderInfo;
	[System.Serializable]
	public struct SSCurrencyInfo
	{
		/// <summary>
		/// The gameobject that contains the SSCurrency component.
		/// </summary>
		public SSCurrency SS_Currency;
		/// <summary>
		/// If True, the color of this text will be the same as the one established in the skin's inspector. If False, it will pick the initial color from the SS_Currency Text.
		/// </summary>
		public bool SS_CurrencyDynamicColor;
		/// <summary>
		/// The public variable of an image object.
		/// </summary>
		public Image SS_CurrencyImageObject;
	}
	public SSCurrencyInfo SS_CurrencyInfo;
	/// <summary>
	/// Struct that contains contains the public variables of the Title
	/// </summary>
	[System.Serializable]
	public struct SSTitleInfo
	{
		/// <summary>
		/// The gameobject that contains the SSTitle component.
		/// </summary>
		public SSTitle SS_Title;
		/// <summary>
		/// If True, the title color will be the same as the one established in the skin's inspector. If False, the color set on the canvas will be used.
		/// </summary>
		public bool SS_Title_DynamicColor;
	}
	public SSTitleInfo SS_TitleInfo;
	/// <summary>
	/// Struct that contains contains the public variables of the Description
	/// </summary>
	[System.Serializable]
	public struct SSDescriptionInfo
	{
		/// <summary>
		/// The gameobject that contains the SSDescription component.
		/// </summary>
		public SSDescription SS_Description;
		/// <summary>
		/// If True, the description color will be the same as the one established in the skin's inspector. If False, the color set on the canvas will be used.
		/// </summary>
		public bool SS_DescriptionDynamicColor;
		/// <summary>
		/// The public variable of an image object.
		/// </summary>
		public Image SS_DescriptionImageObject;
	}
	public SSDescriptionInfo SS_DescriptionInfo;
	/// <summary>
	/// Struct that contains contains the public variables related to the movement of the skins
	/// </summary>
	[System.Serializable]
	public struct SSEnlargeSkin
	{
		/// <summary>
		/// Enlarge the skin focused in the middle of the store.
		/// </summary>
		public bool SS_EnlargeSkinAtCenter;
		/// <summary>
		/// How much the selected skin will be enlarged (set 0 to not Enlarge).
		/// </summary>
		public float SS_EnlargeMaximumSize;
	}
	public SSEnlargeSkin SS_EnlargeSkin;
	public SSLock SS_Lock;
	/// <summary>
	/// When the store closes, the slider will move to the last skin selected
	/// </summary>
	public bool SS_ForceLastSkin;
	/// <summary>
	/// Play a particle system when a skin is unlocked (i.e. firework)
	/// </summary>
	public ParticleSystem SS_ParticleSystem;
	/// <summary>
	/// Assign the UI action button in the scene so it gets turned off/on depending of the skin.
	/// </summary>
	public SSActionButton[] SS_ActionButton;
	/// <summary>
	/// The distance between each skin. It is recommended that the distance is taking into account the width of the skin.
	/// </summary>
	public int SS_SkinDistance;
	/// <summary>
	/// The prefs name for your currency.
	/// </summary>
	public string SS_CurrencyPrefsName;
	public Shader unlockedShader;
	private GraphicRaycaster SS_GraphicRaycaster;
	#endregion PUBLIC_VARIABLES
	#region HIDDEN_VARIABLES
	[HideInInspector]public List<SSSkin> skinsOrder = new List<SSSkin>();
	[HideInInspector]public RectTransform[] SS_SkinsIndex;
	/// <summary>
	/// The current skin index on the store.
	/// </summary>
	[HideInInspector]public int SS_CurrentSkinIndex;
	[HideInInspector]public float SS_screenWidth;
	[HideInInspector]public float SS_screenHeight;
	private Dictionary<int, IAPProductEnum> productEnumDict;
	#endregion HIDDEN_VARIABLES
	#region DELEGATES
	public delegate void SkinSwiped();
	public static event SkinSwiped onSwiped;
	public delegate void InitStore();
	public static event InitStore onInitStore;
	public delegate void ActivateStore();
	public static event ActivateStore onActivateStore;
	public delegate void DeactivateStore();
	public static event DeactivateStore onDeactivateStore;
	#endregion DELEGATES
	#region PUBLIC_METHODS
	/// <summary>
	/// Initializes the store. This method must be called on the start of the scene.
	/// </summary>
	public void InitSkinStore()
	{
		if(onInitStore != null)
			onInitStore();

		SS_GraphicRaycaster = transform.parent.GetComponent<GraphicRaycaster>();
		Vector3 SS_CanvasSize = Camera.main.ScreenToWorldPoint(new Vector3(Screen.width, Screen.height, 0));
		SS_screenWidth = SS_CanvasSize.x;
		SS_screenHeight = SS_CanvasSize.y;

		Input.multiTouchEnabled = false;

		SS_CurrentSkinIndex = -1;

		SS_SliderInfo.SS_SliderHolder.InitSSSlider(
			SS_SliderInfo.SS_PlaneType,
			SS_SliderInfo.SS_SliderPanel, 
			SS_SliderInfo.SS_SliderLerpSpeed, 
			SS_SliderInfo.SS_SliderInertia,
			SS_SliderInfo.SS_SliderLockedMode,
			SS_SliderInfo.SS_SliderDragType,
			SS_SliderInfo.SS_ClickabilityZonePercentage,
			SS_SliderInfo.SS_VelocityThreshold
		);

		SS_CurrencyInfo.SS_Currency.InitSSCurrency(SS_CurrencyInfo.SS_CurrencyDynamicColor);

		SS_TitleInfo.SS_Title.InitSSText(SS_TitleInfo.SS_Title_DynamicColor);

		SS_DescriptionInfo.SS_Description.InitSSDescription(SS_DescriptionInfo.SS_DescriptionDynamicColor);

		if(SS_Lock != null)
			SS_Lock.InitSSLock();

		// INITS THE SKINS ON RUN-TIME
		ExtendedPlayerPrefs.EnableEncryption();
		InitSkins();
		InitIndexToProductEnum();
		SetCameraType();
	}

	public void SetCameraType()
	{
		if(cameraType == CameraType.Orthographic)
		{
			SS_Camera.orthographic = true;
		}
		else
		{
			SS_Camera.orthographic = false;
		}
	}

	/// <summary>
	/// Call this method whenever you want to activate the skin store.
	/// </summary>
	public void ActivateSkinStore()
	{
        InitSkinsPrices();
        SS_Holder.SetActive(true);
		StoreInteractibility(true);
		if(onActivateStore != null)
			onActivateStore();
		SetSkinLocks();
	}

	/// <summary>
	/// Call this method whenever you want to deactivate the skin store.
	/// </summary>
	public void DeactivateSkinStore()
	{
		if(onDeactivateStore != null)
			onDeactivateStore();
		StoreInteractibility(false);
		if(SS_ForceLastSkin)
			SS_SliderInfo.SS_SliderHolder.ForceMoveToSkin(skinsOrder.FindIndex(x => x.skinInfo.skinIndex == GetActiveSkinIndex()));
		SS_Holder.SetActive(false);
	}

	/// <summary>
	/// Set raycasting from ui elements on/off
	/// </summary>
	/// <param name="set"> If is true, it will allow raycasting. When set is on false, the user won't be able to touch anything</param>
	public void StoreInteractibility(bool set)
	{
		if(set)
        {
			SS_GraphicRaycaster.enabled = true;
		    return;
        }

		SS_GraphicRaycaster.enabled = false;
	}

	/// <summary>
	/// Sets the skin information, like the currency value, title, description value and deletes the outline if any
	/// </summary>
	/// <param name="skinIndex">Skin index.</param>
	public void SetSkinInformation(int skinIndex)
	{
		if(skinIndex != SS_CurrentSkinIndex)
		{
			if(SS_CurrentSkinIndex != -1)
				SS_SkinsIndex[SS_CurrentSkinIndex].GetComponent<SSSkin>().SkinIsNotCentered();

			SS_CurrentSkinIndex = skinIndex;

			if(onSwiped != null)
				onSwiped();

			SSSkin.SSSkinInfo skinInfo = skinsOrder[skinIndex].skinInfo;

			SS_TitleInfo.SS_Title.SetTitleText(skinInfo.title.isActive, skinInfo.title.text, skinInfo.title.color, skinInfo.title.fontSize, skinInfo.title.position);		
			SS_DescriptionInfo.SS_Description.SetDescriptionText(skinInfo.description.isActive, skinInfo.description.text, skinInfo.description.color, skinInfo.description.fontSize, skinInfo.description.position);
			SS_CurrencyInfo.SS_Currency.SetCurrencyValue(skinInfo.currency.isActive, skinInfo.currency.text, skinInfo.currency.color, skinInfo.currency.fontSize, skinInfo.currency.position);

			if(SS_Lock != null)
				SS_Lock.SetLock(isSkinLocked());

			if(SS_ActionButton != null)
			{	
				SetActionButton();
			}
			SS_SkinsIndex[SS_CurrentSkinIndex].GetComponent<SSSkin>().SkinIsCentered();
		}
	}

	/// <summary>
	/// Sets the skin information, like the currency value, title, description value and deletes the outline if any
	/// </summary>
	/// <param name="forceInformation">If set to <c>true</c> force information.</param>
	public void SetSkinInformation(bool forceInformation = true)
	{
		if(forceInformation)
		{
			if(SS_CurrentSkinIndex != -1)
				SS_SkinsIndex[SS_CurrentSkinIndex].GetComponent<SSSkin>().SkinIsNotCentered();

			SSSkin.SSSkinInfo skinInfo = skinsOrder[SS_CurrentSkinIndex].skinInfo;

			if(onSwiped != null)
				onSwiped();

			SS_TitleInfo.SS_Title.SetTitleText(skinInfo.title.isActive, skinInfo.title.text, skinInfo.title.color, skinInfo.title.fontSize, skinInfo.title.position);		
			SS_DescriptionInfo.SS_Description.SetDescriptionText(skinInfo.description.isActive, skinInfo.description.text, skinInfo.description.color, skinInfo.description.fontSize, skinInfo.description.position);
			SS_CurrencyInfo.SS_Currency.SetCurrencyValue(skinInfo.currency.isActive, skinInfo.currency.text, skinInfo.currency.color, skinInfo.currency.fontSize, skinInfo.currency.position);

			if(SS_Lock != null)
				SS_Lock.SetLock(isSkinLocked());

			if(SS_ActionButton != null)
			{	
				SetActionButton();
			}
			SS_SkinsIndex[SS_CurrentSkinIndex].GetComponent<SSSkin>().SkinIsCentered();
		}
	}

	public void CustomSkinText(int skinIndex, string titleText = "", string descriptionText = "", string currencyText = "")
	{
		if(skinsOrder[skinIndex].skinInfo.title.isActive && titleText != string.Empty)
		{
			SS_TitleInfo.SS_Title.SSTitle_Text.text = titleText;
			skinsOrder[skinIndex].skinInfo.title.text = titleText;
		}
		if(skinsOrder[skinIndex].skinInfo.description.isActive && descriptionText != string.Empty)
		{
			SS_DescriptionInfo.SS_Description.SSDescription_Text.text = descriptionText;
			skinsOrder[skinIndex].skinInfo.description.text = descriptionText;
		}
		if(skinsOrder[skinIndex].skinInfo.currency.isActive && currencyText != string.Empty)
		{
			SS_CurrencyInfo.SS_Currency.SSCurrency_Text.text = currencyText;
			skinsOrder[skinIndex].skinInfo.currency.text = currencyText;
		}
	}

	public void CustomSkinText(string title, string titleText = "", string descriptionText = "", string currencyText = "")
	{
		if(skinsOrder.Count > 0)
		{
			for(int i = 0; i < skinsOrder.Count; i++)
			{
				if(skinsOrder[i].name == title)
				{
					CustomSkinText(i, titleText, descriptionText, currencyText);
					return;
				}
			}
		}
	}

	public void PlayParticleSystem()
	{
		if(SS_ParticleSystem != null)
			SS_ParticleSystem.Play();
	}

	public void CheckCurrencyImage(bool set)
	{
		if(skinsOrder[SS_CurrentSkinIndex].skinInfo.currency.currencyImage != null && SS_CurrencyInfo.SS_CurrencyImageObject != null)
		{
			SS_CurrencyInfo.SS_CurrencyImageObject.sprite = skinsOrder[SS_CurrentSkinIndex].skinInfo.currency.currencyImage;
			SS_CurrencyInfo.SS_CurrencyImageObject.SetNativeSize();
			SS_CurrencyInfo.SS_CurrencyImageObject.enabled = set;
		}
		else { if(SS_CurrencyInfo.SS_CurrencyImageObject != null) SS_CurrencyInfo.SS_CurrencyImageObject.enabled = set; }
	}
	public void CheckDescriptionImage(bool set)
	{
		if(skinsOrder[SS_CurrentSkinIndex].skinInfo.description.descriptionImage != null && SS_DescriptionInfo.SS_DescriptionImageObject != null)
		{
			SS_DescriptionInfo.SS_DescriptionImageObject.sprite = skinsOrder[SS_CurrentSkinIndex].skinInfo.description.descriptionImage;
			SS_DescriptionInfo.SS_DescriptionImageObject.SetNativeSize();
			SS_DescriptionInfo.SS_DescriptionImageObject.enabled = set;
		}
		else { if(SS_DescriptionInfo.SS_DescriptionImageObject != null) SS_DescriptionInfo.SS_DescriptionImageObject.enabled = set; }
	}
	private void SetSkinLocks(bool unlocking = false, int skippedIndex = -1)
	{
		List<int> unlockedIndex = new List<int>();

		for (int i = 0; i < skinsOrder.Count; i++)
		{
			if (IsSkinOwned(i) && i != skippedIndex)
			{
				unlockedIndex.Add(skinsOrder[i].skinInfo.skinIndex);
			}
		}

		foreach (RectTransform rTransform in SS_SkinsIndex) {
			if(unlockedIndex.Contains(rTransform.GetComponent<SSSkin>().skinInfo.skinIndex))
			{
				rTransform.GetComponent<SSSkin>().Unlock3DSkinWithoutAnimation(unlockedShader);
			}
	    }
	}

	private void SetActionButton()
	{
		foreach(SSActionButton actionButton in SS_ActionButton)
		{
			if(skinsOrder[SS_CurrentSkinIndex].skinInfo.skinType == SSSkin.SSSkinType.IAPItem || 
			   skinsOrder[SS_CurrentSkinIndex].skinInfo.skinType == SSSkin.SSSkinType.GameItem)
			{
				if(IsSkinOwned())
				{
					actionButton.SetButtonType(SSActionButton.SSActionButtonType.Play);
				}
				else
				{
					actionButton.SetButtonType(SSActionButton.SSActionButtonType.Buy);
				}
			}
			if(skinsOrder[SS_CurrentSkinIndex].skinInfo.skinType == SSSkin.SSSkinType.RandomGameItem || 
			   skinsOrder[SS_CurrentSkinIndex].skinInfo.skinType == SSSkin.SSSkinType.DefaultSkin )
			{
				actionButton.SetButtonType(SSActionButton.SSActionButtonType.Play);
			}
			if(skinsOrder[SS_CurrentSkinIndex].skinInfo.skinType == SSSkin.SSSkinType.ComingSoon)
			{
				actionButton.SetButtonType(SSActionButton.SSActionButtonType.Disabled);
			}
			if(skinsOrder[SS_CurrentSkinIndex].skinInfo.skinType == SSSkin.SSSkinType.AchievementItem)
			{
				if(actionButton.CheckAchievementCondition())
				{
					if(IsSkinOwned())
						actionButton.SetButtonType(SSActionButton.SSActionButtonType.Play);
					else
						actionButton.SetButtonType(SSActionButton.SSActionButtonType.Buy);
				}
				else
				{
					actionButton.SetButtonType(SSActionButton.SSActionButtonType.Buy);
				}
			}
		}
	}

	private void InitSkins()
	{
		if(skinsOrder.Count > 0)
		{
			SS_SkinsIndex = new RectTransform[skinsOrder.Count];
			int currPos = 0;

			for(int i = 0; i < skinsOrder.Count; i++)
			{
				GameObject skinObject = Instantiate(skinsOrder[i].gameObject, Vector3.zero, Quaternion.identity);

				SS_SkinsIndex[i] = skinObject.GetComponent<RectTransform>();

				skinObject.transform.SetParent(SS_SliderInfo.SS_SliderPanel.transform);
				skinObject.GetComponent<RectTransform>().transform.localPosition = new Vector3(currPos, 0, 0);

				currPos += SS_SkinDistance;

				SSSkin skin = skinObject.GetComponent<SSSkin>();
				skin.InitSkin(SS_SliderInfo.SS_PivotType);

				if(skinsInitType == SkinsInitType.Name)	
					InitSkinPrefs(skinsOrder[i].skinInfo.title.text, i);
				else if(skinsInitType == SkinsInitType.Index)	
					InitSkinPrefs(i);
			}
		}
	}

    private void InitIndexToProductEnum()
	{
        productEnumDict = new Dictionary<int, IAPProductEnum>();
		productEnumDict.Add(1, IAPProductEnum.SillySam);
		productEnumDict.Add(2, IAPProductEnum.ManInABox);
		productEnumDict.Add(3, IAPProductEnum.Chicken);
		productEnumDict.Add(4, IAPProductEnum.WhaleSailor);
		productEnumDict.Add(5, IAPProductEnum.Panda);
		productEnumDict.Add(6, IAPProductEnum.PsyFly);
		productEnumDict.Add(7, IAPProductEnum.DesertPirate);
		productEnumDict.Add(8, IAPProductEnum.BlackNinja);
		productEnumDict.Add(9, IAPProductEnum.BathtubBob);
		productEnumDict.Add(10, IAPProductEnum.GingerCandyman);
		productEnumDict.Add(11, IAPProductEnum.Rapper);
		productEnumDict.Add(12, IAPProductEnum.DoorSlider);
		productEnumDict.Add(13, IAPProductEnum.CouchSurfer);
		productEnumDict.Add(14, IAPProductEnum.Snowman);
		productEnumDict.Add(15, IAPProductEnum.SledgeGirl);
		productEnumDict.Add(16, IAPProductEnum.CamelRider);
		productEnumDict.Add(17, IAPProductEnum.Giraffe);
		productEnumDict.Add(18, IAPProductEnum.CatOnAPlane);
		productEnumDict.Add(19, IAPProductEnum.RocketFrog);
		productEnumDict.Add(20, IAPProductEnum.TheKing);
		productEnumDict.Add(21, IAPProductEnum.SheRobot);
		productEnumDict.Add(22, IAPProductEnum.SugarRushGirl);
		productEnumDict.Add(23, IAPProductEnum.CyclopBot);
		productEnumDict.Add(24, IAPProductEnum.Popcorn);
		productEnumDict.Add(25, IAPProductEnum.BullRider);
		productEnumDict.Add(26, IAPProductEnum.RoadWorker);
		productEnumDict.Add(27, IAPProductEnum.PartyBoy);
		productEnumDict.Add(28, IAPProductEnum.Platypus);
		productEnumDict.Add(29, IAPProductEnum.PartyGirl);
		productEnumDict.Add(30, IAPProductEnum.Confectioner);
		productEnumDict.Add(31, IAPProductEnum.Android);
		productEnumDict.Add(32, IAPProductEnum.HockeyMonkey);
		productEnumDict.Add(33, IAPProductEnum.PoolPartyPig);
		productEnumDict.Add(34, IAPProductEnum.GeekySurfer);
		productEnumDict.Add(35, IAPProductEnum.GoldMiner);
	}

    private void InitSkinsPrices()
    {
        for (int i = 2; i < skinsOrder.Count; i++)
        {
            skinsOrder[i].priceString = IAPPricesData.GetLocalPrice(GetProductEnum(i), skinsOrder[i].priceString);
		}
    }

    private IAPProductEnum GetProductEnum(int storeIndex)
    {
        return productEnumDict[storeIndex];
    }

    private void InitPrefs()
	{
		int initPrefs = ExtendedPlayerPrefs.GetInt("SkinPrefsInitialized", 0);
		if(initPrefs == 0)
		{
			ExtendedPlayerPrefs.SetInt("SkinPrefsInitialized", 1);
            ExtendedPlayerPrefs.Flush();
        }
	}

	private void InitSkinPrefs(string name, int index)
	{
		if(skinsOrder[index].skinInfo.skinType == SSSkin.SSSkinType.AchievementItem ||
		   skinsOrder[index].skinInfo.skinType == SSSkin.SSSkinType.IAPItem ||
		   skinsOrder[index].skinInfo.skinType == SSSkin.SSSkinType.GameItem)
		{
			if(!ExtendedPlayerPrefs.GetBool(name + "_InitDone", false))
			{
				if(skinsOrder[index].skinInfo.skinLock.locked)
				{
					ExtendedPlayerPrefs.SetBool(name + "_Locked", true);
				}
				ExtendedPlayerPrefs.SetInt(name, 0);
				ExtendedPlayerPrefs.SetBool(name + "_InitDone", true);

			}
		}
		if(skinsOrder[index].skinInfo.skinType == SSSkin.SSSkinType.DefaultSkin || 
		   skinsOrder[index].skinInfo.skinType == SSSkin.SSSkinType.RandomGameItem)
		{
			if(!ExtendedPlayerPrefs.GetBool(name + "_InitDone", false))
			{
				ExtendedPlayerPrefs.SetInt(name, 1);
				ExtendedPlayerPrefs.SetBool(name + "_InitDone", true);
				if(skinsOrder[index].skinInfo.skinType == SSSkin.SSSkinType.DefaultSkin)
					SetActiveSkinIndexOrder(index);
			}
		}
	}
	private void InitSkinPrefs(int index)
	{
		if(skinsOrder[index].skinInfo.skinType == SSSkin.SSSkinType.AchievementItem ||
		   skinsOrder[index].skinInfo.skinType == SSSkin.SSSkinType.IAPItem ||
		   skinsOrder[index].skinInfo.skinType == SSSkin.SSSkinType.GameItem)
		{
			if(!ExtendedPlayerPrefs.GetBool(skinsOrder[index].skinInfo.skinIndex.ToString() + "_InitDone", false))
			{
				if(skinsOrder[index].skinInfo.skinLock.locked)
				{
					ExtendedPlayerPrefs.SetBool(skinsOrder[index].skinInfo.skinIndex.ToString() + "_Locked", true);
				}
				ExtendedPlayerPrefs.SetInt(skinsOrder[index].skinInfo.skinIndex.ToString(), 0);
				ExtendedPlayerPrefs.SetBool(skinsOrder[index].skinInfo.skinIndex.ToString() + "_InitDone", true);
			}
		}

		if(skinsOrder[index].skinInfo.skinType == SSSkin.SSSkinType.DefaultSkin ||
		   skinsOrder[index].skinInfo.skinType == SSSkin.SSSkinType.RandomGameItem)
		{
			if(!ExtendedPlayerPrefs.GetBool(skinsOrder[index].skinInfo.skinIndex.ToString() + "_InitDone", false))
			{
				ExtendedPlayerPrefs.SetInt(skinsOrder[index].skinInfo.skinIndex.ToString(), 1);
				ExtendedPlayerPrefs.SetBool(skinsOrder[index].skinInfo.skinIndex.ToString() + "_InitDone", true);

                if (skinsOrder[index].skinInfo.skinType == SSSkin.SSSkinType.DefaultSkin)
                {
                    SetActiveSkinIndexOrder(index);
                }
			}
		}
	}

	/// <summary>
	/// Check whether the current skin is owned or not
	/// </summary>
	/// <returns> if True, the skin is been used. If False, the skin is not purchased. </returns>
	public bool IsSkinOwned()
	{
		int check = 0;
		if(skinsInitType == SkinsInitType.Name)
			check = ExtendedPlayerPrefs.GetInt(skinsOrder[SS_CurrentSkinIndex].skinInfo.title.text, 0);
		else if(skinsInitType == SkinsInitType.Index)
			check = ExtendedPlayerPrefs.GetInt(skinsOrder[SS_CurrentSkinIndex].skinInfo.skinIndex.ToString(), 0);
		if(check == 0)
		{
			return false;
		}
		if(check == 1)
		{
			return true;
		}
		return false;
	}

	/// <summary>
	/// Checks whether the skin at the index skinIndex is owned or not.
	/// </summary>
	/// <returns><c>true</c>, if skin is owned, <c>false</c> otherwise.</returns>
	/// <param name="skinIndex">Skin index.</param>
	public bool IsSkinOwned(int skinIndex)
	{
		int check = 0;
		if(skinsInitType == SkinsInitType.Name)
			check = ExtendedPlayerPrefs.GetInt(skinsOrder[skinIndex].skinInfo.title.text, 0);
		else if(skinsInitType == SkinsInitType.Index)
			check = ExtendedPlayerPrefs.GetInt(skinsOrder[skinIndex].skinInfo.skinIndex.ToString(), 0);
		if(check == 0)
		{
			return false;
		}
		if(check == 1)
		{
			return true;
		}
		return false;
	}

	public bool IsSkinOwnedWithIndex(int index)
	{
		int check = ExtendedPlayerPrefs.GetInt(index.ToString(), 0);
		if(check == 0)
		{
			return false;
		}
		if(check == 1)
		{
			return true;
		}
		return false;
	}

	/// <summary>
	/// Check whether the current skin has lock or not
	/// </summary>
	/// <returns> if True, the skin is locked. If False, the skin is not locked.</returns>
	public bool isSkinLocked()
	{
		bool check = false;

		if(skinsInitType == SkinsInitType.Name)
			check = ExtendedPlayerPrefs.GetBool(skinsOrder[SS_CurrentSkinIndex].skinInfo.title.text + "_Locked", false);
		else if(skinsInitType == SkinsInitType.Index)
			check = ExtendedPlayerPrefs.GetBool(skinsOrder[SS_CurrentSkinIndex].skinInfo.skinIndex.ToString() + "_Locked", false);

		return check;
	}

	/// <summary>
	/// Check whether the skin in at the index skinIndex is locked or not.
	/// </summary>
	/// <returns><c>true</c>, if is skin is locked, <c>false</c> otherwise.</returns>
	/// <param name="index">Index.</param>
	public bool isSkinLocked(int index)
	{
		bool check = false;

		if(skinsInitType == SkinsInitType.Name)
			check = ExtendedPlayerPrefs.GetBool(skinsOrder[index].skinInfo.title.text + "_Locked", false);
		else if(skinsInitType == SkinsInitType.Index)
			check = ExtendedPlayerPrefs.GetBool(skinsOrder[index].skinInfo.skinIndex.ToString() + "_Locked", false);

		return check;
	}

	/// <summary>
	/// Sets the current skin as the active skin.
	/// </summary>
	public void SetActiveSkinIndex()
	{
		ExtendedPlayerPrefs.SetInt("ActiveSkinIndex",skinsOrder[SS_CurrentSkinIndex].skinInfo.skinIndex);
		ExtendedPlayerPrefs.Flush();
	}

	public void SetActiveSkinIndexOrder(int skinIndex)
	{
		ExtendedPlayerPrefs.SetInt("ActiveSkinIndex", skinsOrder[skinIndex].skinInfo.skinIndex);
		ExtendedPlayerPrefs.Flush();
	}

	//Use this if you want to rearrange the skins in a different order.
	/// <summary>
	/// Sets the index of the active skin.
	/// </summary>
	/// <param name="skinIndex">Skin index.</param>
	public void SetActiveSkinIndex(int skinIndex)
	{
		ExtendedPlayerPrefs.SetInt("ActiveSkinIndex",skinIndex);
		ExtendedPlayerPrefs.Flush();
	}

	/// <summary>
	/// Gets the index of the active skin.
	/// </summary>
	/// <returns>The active skin index.</returns>
	public int GetActiveSkinIndex()
	{
		return ExtendedPlayerPrefs.GetInt("ActiveSkinIndex",0);
	}

	/// <summary>
	/// Gets the name of the active skin.
	/// </summary>
	/// <returns>The active skin name.</returns>
	public string GetActiveSkinName()
	{
		int index = skinsOrder.FindIndex(x => x.skinInfo.skinIndex == GetActiveSkinIndex());
		string skinName = string.Empty;

		if(index != -1)
			skinName = skinsOrder[index].name;
		else
			Debug.LogError("Index Out of Bounds");
		return skinName;
	}

	/// <summary>
	/// Gets the name of the current skin, useful for checking whether we already equipped it or not. Ideally before checking you need to check if the skin is purchased or not
	/// </summary>
	/// <returns>The current skin name.</returns>
	public string GetCurrSkinName()
	{
		return skinsOrder[SS_CurrentSkinIndex].skinInfo.title.text;
	}

	/// <summary>
	/// Unlock the current skin on run-time.
	/// </summary>
	public void UnlockSkin()
	{
		if(isSkinLocked())
		{
			if(skinsInitType == SkinsInitType.Name)
				ExtendedPlayerPrefs.SetBool(skinsOrder[SS_CurrentSkinIndex].skinInfo.title.text + "_Locked", false);
			else if(skinsInitType == SkinsInitType.Index)
				ExtendedPlayerPrefs.SetBool(skinsOrder[SS_CurrentSkinIndex].skinInfo.skinIndex.ToString() + "_Locked", false);

			if(SS_Lock != null)
				SS_Lock.Unlock();

		}

		if(skinsInitType == SkinsInitType.Name)
			ExtendedPlayerPrefs.SetInt(skinsOrder[SS_CurrentSkinIndex].skinInfo.title.text, 1);
		else if(skinsInitType == SkinsInitType.Index)
			ExtendedPlayerPrefs.SetInt(skinsOrder[SS_CurrentSkinIndex].skinInfo.skinIndex.ToString(), 1);
		ExtendedPlayerPrefs.Flush();
		PrizeMachineManager.Instance.AddUnlockedTheme(SS_CurrentSkinIndex);

		if (SS_Holder.activeSelf)
		{
			SS_SkinsIndex[SS_CurrentSkinIndex].GetComponent<SSSkin>().Unlock3DSkinAnimation(unlockedShader);
			SetSkinInformation(true);
		}

		SetSkinLocks(true, SS_CurrentSkinIndex);

		if(skinsOrder[SS_CurrentSkinIndex].skinInfo.skinIndex == 29)
        {
            GamePrefs.SetDoubleCoins();
            CollectablesManager.Instance.SetDoubleCoins();
        }
	}

	public void UnlockSkin(int skinIndex)
	{
		if(isSkinLocked(skinIndex))
		{
			if(skinsInitType == SkinsInitType.Name)
				ExtendedPlayerPrefs.SetBool(skinsOrder[skinIndex].skinInfo.title.text + "_Locked", false);
			else if(skinsInitType == SkinsInitType.Index)
				ExtendedPlayerPrefs.SetBool(skinsOrder[skinIndex].skinInfo.skinIndex.ToString() + "_Locked", false);

			if(SS_Lock != null)
				SS_Lock.Unlock();
		}

		if(skinsInitType == SkinsInitType.Name)
			ExtendedPlayerPrefs.SetInt(skinsOrder[skinIndex].skinInfo.title.text, 1);
		else if(skinsInitType == SkinsInitType.Index)
			ExtendedPlayerPrefs.SetInt(skinsOrder[skinIndex].skinInfo.skinIndex.ToString(), 1);
		ExtendedPlayerPrefs.Flush();
		PrizeMachineManager.Instance.AddUnlockedTheme(skinIndex);

		if (SS_Holder.activeSelf)
		{
			SS_SkinsIndex[skinIndex].GetComponent<SSSkin>().Unlock3DSkinAnimation(unlockedShader);
			SetSkinInformation(true);
		}

		SetSkinLocks(true, skinIndex);
		if (skinsOrder[skinIndex].skinInfo.skinIndex == 29)
        {
            GamePrefs.SetDoubleCoins();
            CollectablesManager.Instance.SetDoubleCoins();
        }
	}

	public void UnlockSkinNew(int skinIndex)
	{
		ExtendedPlayerPrefs.SetInt(skinIndex.ToString(), 1);
		ExtendedPlayerPrefs.Flush();
		int orderIndex = skinsOrder.FindIndex(x => x.skinInfo.skinIndex == skinIndex);

		if (SS_Holder.activeSelf)
		{
			SS_SkinsIndex[orderIndex].GetComponent<SSSkin>().Unlock3DSkinAnimation(unlockedShader);
			SetSkinInformation(true);
		}
		SetSkinLocks(true, orderIndex);
	}

	//Returns a string in the format "3/7"
	public string GetOwnedSkins()
	{
		List<int> ownedSkins = new List<int>();
		var TotalReal = 0;
		for(int i = 0; i < skinsOrder.Count; i++)
		{
			if(skinsOrder[i].skinInfo.skinType != SSSkin.SSSkinType.ComingSoon && skinsOrder[i].skinInfo.skinType != SSSkin.SSSkinType.RandomGameItem)
			{
				TotalReal++;

				if(IsSkinOwned(i))
					ownedSkins.Add(i);
			}
		}
		return ownedSkins.Count.ToString() + "/" + TotalReal;
	}


    public bool AreAllSkinsOwned()
    {
        List<int> ownedSkins = new List<int>();
        var TotalReal = 0;
        for (int i = 0; i < skinsOrder.Count; i++)
        {
            if (skinsOrder[i].skinInfo.skinType != SSSkin.SSSkinType.ComingSoon && skinsOrder[i].skinInfo.skinType != SSSkin.SSSkinType.RandomGameItem)
            {
                TotalReal++;

                if (IsSkinOwned(i))
                    ownedSkins.Add(i);
            }
        }
        if (ownedSkins.Count == TotalReal)
        {
            return true;
        }
        return false;
    }

    public int PlayRandomSkin()
    {
        List<int> ownedSkinIndexes = new List<int>();
        for (int i = 0; i < skinsOrder.Count; i++)
        {
            int check = 0;
            if (skinsInitType == SkinsInitType.Name)
                check = ExtendedPlayerPrefs.GetInt(skinsOrder[i].skinInfo.title.text, 0);
            else if (skinsInitType == SkinsInitType.Index)
                check = ExtendedPlayerPrefs.GetInt(skinsOrder[i].skinInfo.skinIndex.ToString(), 0);
            if (check == 1 && skinsOrder[i].skinInfo.skinType != SSSkin.SSSkinType.ComingSoon && skinsOrder[i].skinInfo.skinType != SSSkin.SSSkinType.RandomGameItem)
            {
                ownedSkinIndexes.Add(skinsOrder[i].skinInfo.skinIndex);
            }
        }

        return ownedSkinIndexes[UnityEngine.Random.Range(0, ownedSkinIndexes.Count)];
    }

    public int GetMyCurrency()
	{
		if(SS_CurrencyPrefsName != string.Empty)
			return ExtendedPlayerPrefs.GetInt(SS_CurrencyPrefsName, 0);
		return 0;
	}

	public void UpdateMyCurrency(int amount)
	{
		if(SS_CurrencyPrefsName != string.Empty)
		{
			int myCurr = ExtendedPlayerPrefs.GetInt(SS_CurrencyPrefsName, 0);
			int newAmountCurr = myCurr - amount;
			ExtendedPlayerPrefs.SetInt(SS_CurrencyPrefsName, newAmountCurr);
			ExtendedPlayerPrefs.Flush();
		}
	}
	#endregion PUBLIC_METHODS
}
