/*
 * Shifts a UI text vertically by an offset chosen from the current language, once at start: one
 * value for Russian, one shared by Chinese and Japanese, and a third for every other code.
 */
using I2.Loc;
using UnityEngine;

public class FontFixes : MonoBehaviour
{
    public RectTransform textRect;

    public float europeanFontHeightFix;
    public float russianFontHeightFix;
    public float chineseFontHeightFix;

    private Vector2 originalPosition;
    
    private void Awake()
    {
        // Taken in Awake so that the offset always applies to the authored position instead of
        // building on an earlier shift.
        originalPosition = textRect.anchoredPosition;
    }

    void Start()
    {
        MoveFonts();   

    }

    void MoveFonts()
    {
        // Any code other than "ru", "zh" or "ja" falls to the European offset.
        switch (LocalizationManager.CurrentLanguageCode)
        {
            case "ru":
                textRect.anchoredPosition = originalPosition + new Vector2(0, russianFontHeightFix);
                break;
            case "zh" :
            case "ja" :
                textRect.anchoredPosition = originalPosition + new Vector2(0, chineseFontHeightFix);
                break;
            default :
                textRect.anchoredPosition = originalPosition + new Vector2(0, europeanFontHeightFix);
                break;
        }
    }

}
