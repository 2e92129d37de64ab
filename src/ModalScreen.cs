using UnityEngine;

/// <summary>
/// A dialog shown over the current screen; ScreenManager opens one at a time (OpenModal) and
/// dismisses it (DismissModal).
/// </summary>
public abstract class ModalScreen : MonoBehaviour
{
    public enum ModalScreens
    {
        ModalBundle,
        ModalPause
    }

    /// <summary>
    /// ScreenManager finds a modal by this value, so it must be set before the modal is first
    /// opened (each modal also sets it again in EnterScreen).
    /// </summary>
    [HideInInspector]
    public ModalScreens screenType;

    /// <summary>
    /// Called after the modal's object has been activated and given its data.
    /// </summary>
    public virtual void EnterScreen()
    {
    }

    /// <summary>
    /// Called when the modal is dismissed, before its object is hidden.
    /// </summary>
    public virtual void LeaveScreen()
    {
    }

    /// <summary>
    /// Receives the data passed to OpenModal (null when none was given), before EnterScreen.
    /// </summary>
    public virtual void SetObjectData(object data)
    {
    }
}
