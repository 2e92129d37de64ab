/*
 * Shows a short uppercase message on a canvas group that fades in, holds, then fades out, and
 * restarts cleanly if a new message arrives mid-animation.
 */
#region

using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

#endregion

public class ModalManager : Singleton<ModalManager>
{
    #region Fields
    private Sequence animationSequence;
    public CanvasGroup messageAlpha;

    public RectTransform rectTransform;
    public Text messageTxt;
    #endregion

    #region Protected and Private Methods
    protected void Awake()
    {
        _instance = this;
    }

    protected void Start()
    {
        messageAlpha.alpha = 0;
    }
    #endregion

    #region Public Methods
    public void ShowMessage(string message)
    {
        // Moving it to the end of its siblings makes it draw above the other children of its
        // parent.
        rectTransform.SetAsLastSibling();

        messageAlpha.alpha = 0;
        messageTxt.text = message.ToUpper();

        // Kills the old sequence so its pending fade-out cannot cut the new message short; false
        // means it stops where it is instead of jumping to its end.
        if (animationSequence != null)
            animationSequence.Kill(false);

        animationSequence = DOTween.Sequence();
        animationSequence.Insert(0f, messageAlpha.DOFade(1.0f, 0.5f));
        // Fades in over 0–0.5 s, holds until 2.0 s, then fades out, ending at 2.5 s.
        animationSequence.Insert(2.0f, messageAlpha.DOFade(0.0f, 0.5f));
    }
    #endregion
}
