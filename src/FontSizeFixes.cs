/*
 * Sets a 3D TextMesh's character size in Awake from the current language code. Russian gets its
 * own value, Chinese and Japanese share one, and every other code gets the European value.
 */
using I2.Loc;
using UnityEngine;

public class FontSizeFixes : MonoBehaviour
{

    public TextMesh textLabel;

    public float europeanFontSizeFix;
    public float russianFontSizeFix;
    public float chineseFontSizeFix;


    private void Awake()
    {
            // The value replaces characterSize outright instead of adjusting it.
            switch (LocalizationManager.CurrentLanguageCode)
            {
                case "ru":
                    textLabel.characterSize = russianFontSizeFix;
                    break;
                case "zh" :
                case "ja" :
                    textLabel.characterSize = chineseFontSizeFix;
                    break;
                default :
                    textLabel.characterSize = europeanFontSizeFix;
                    break;
            }

    }


}
