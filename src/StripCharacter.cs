using UnityEngine;

/// <summary>
/// A buyable character offered on the character strip, with its 3D model shown beside it.
/// </summary>
public class StripCharacter : MonoBehaviour
{
    public IAPProductEnum characterStripProductEnum;
    public int characterStripIndex;
    public GameObject characterModel;
    public string defaultPrice = "$0.99";

    public void ActivateStripCharacter()
    {
        characterModel.SetActive(true);
    }

    public void DisableStripCharacter()
    {
        characterModel.SetActive(false);
    }

    public string GetCharacterDisplayPrice()
    {
        return IAPPricesData.GetLocalPrice(characterStripProductEnum, defaultPrice);
    }

    public string GetCharacterDisplayText()
    {
        return AddSpaceToString.AddSpacesToSentence(characterStripProductEnum.ToString(), true).ToUpper();
    }
}
