/*
 * Picks the logo sprite once in Awake from the current I2 Localization language code: "zh" gets
 * the Chinese sprite, every other code the European one.
 */
using UnityEngine;
using UnityEngine.UI;
using I2.Loc;

public class LogoSwap : MonoBehaviour {

    public Image logoToSwap;
    public Sprite europeanLogo;
    public Sprite chineseLogo;

    private void Awake()
    {
        switch (LocalizationManager.CurrentLanguageCode)
        {
            case "zh":
            {
                logoToSwap.sprite = chineseLogo;
                break;     
            }
            default:
            {
                logoToSwap.sprite = europeanLogo;
                break;
            }
        }
    }
}
