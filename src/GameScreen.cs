/*
 * Base for full-screen UI states: subclasses implement EnterScreen and LeaveScreen and call
 * ScreenTransition and ExitScreen, which fire the optional OnTransition and OnClose callbacks;
 * ExitScreen also deactivates the screen.
 */
using System;
using UnityEngine;
using DG.Tweening;

public abstract class GameScreen : FinderBaseClass {
    public Action OnClose;
    public Action OnTransition;

    [HideInInspector]
    public GameScreens screenType;

    public const float ANIMATION_TIME = 0.5f;

    protected void ExitScreen() {
        if (OnClose != null)
            OnClose();

        gameObject.SetActive(false);
    }

    protected void ScreenTransition() {
        if (OnTransition != null)
            OnTransition();
    }

    public abstract void EnterScreen();
    public abstract void LeaveScreen(GameScreens newOne);
}
