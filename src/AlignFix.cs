/*
 * Forces a Text's anchor every frame from a chosen Alignment value, so the setting is reapplied
 * even if something else changes it.
 */
using ArabicSupport;
using UnityEngine;
using UnityEngine.UI;

public class AlignFix : MonoBehaviour
{
    public enum Alignment
    {
        Left,
        Middle,
        Right,
        MiddleUp
    }

    public Alignment align;
    public Text textToAlign;

    /// <summary>
    /// Middle maps to MiddleLeft and MiddleUp to UpperCenter, while Left and Right anchor to the
    /// upper corners.
    /// </summary>
    private void Update()
    {
        switch (align)
        {
            case Alignment.Left:
                textToAlign.alignment = TextAnchor.UpperLeft;
                break;

            case Alignment.Middle:
                textToAlign.alignment = TextAnchor.MiddleLeft;
                break;

            case Alignment.Right:
                textToAlign.alignment = TextAnchor.UpperRight;
                break;

            case Alignment.MiddleUp:
                textToAlign.alignment = TextAnchor.UpperCenter;
                break;
        }
    }
}
