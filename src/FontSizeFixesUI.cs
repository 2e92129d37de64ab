/*
 * Sets a UI Text's font size in Awake from the current language code. Russian gets its own value,
 * Chinese and Japanese share one, and every other code gets the European value.
 */
using UnityEngine;
using I2.Loc;
using UnityEngine.UI;

public class FontSizeFixesUI : MonoBehaviour {

    public Text textLabel;

    public int europeanFontSizeFix;
    public int russianFontSizeFix;
    public int chineseFontSizeFix;


    private void Awake()
    {
        
            // The chosen value replaces fontSize outright; a field left at 0 sets 0.
            switch (LocalizationManager.CurrentLanguageCode)
            {
                case "ru":
                    textLabel.fontSize = russianFontSizeFix;
                    break;
                case "zh" :
                case "ja" :
                    textLabel.fontSize = chineseFontSizeFix;
                    break;
                default :
                    textLabel.fontSize = europeanFontSizeFix;
                    break;
            }

    }


}
