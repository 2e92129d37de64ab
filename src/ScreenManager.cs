using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Switches between the game's screens and opens and dismisses its modals. Screens and modals are
/// the GameScreen and ModalScreen components anywhere in the loaded scenes,
/// active or not, and are told apart by their screenType.
/// </summary>
public class ScreenManager : Singleton<ScreenManager>
{
    /// <summary>
    /// The screen showing now; null until the first change.
    /// </summary>
    [HideInInspector]
    public GameScreen currentScreen;

    /// <summary>
    /// The screen shown before currentScreen; Unavailable until the first change.
    /// </summary>
    [HideInInspector]
    public GameScreens previousScreen = GameScreens.Unavailable;

    /// <summary>
    /// The open modal, or null when none is open.
    /// </summary>
    [HideInInspector]
    public ModalScreen currentModal;

    /// <summary>
    /// The screen the game opens on once the scene has started.
    /// </summary>
    public GameScreens firstScreen = GameScreens.InGame;

    protected void Awake()
    {
        _instance = this;
    }

    protected void Start()
    {
        if (currentScreen == null)
            ChangeScreen(firstScreen);
    }

    /// <summary>
    /// The current screen's LeaveScreen(newOne) runs first (each screen hides itself there, or
    /// later, as it chooses); then previousScreen and currentScreen move on, and the new screen's
    /// object is activated and its EnterScreen called. With no such screen in the scene,
    /// currentScreen becomes null.
    /// </summary>
    public void ChangeScreen(GameScreens newOne)
    {
        previousScreen = GameScreens.Unavailable;
        if (currentScreen != null)
        {
            currentScreen.LeaveScreen(newOne);
            previousScreen = currentScreen.screenType;
        }

        currentScreen = FindScreen(newOne);
        if (currentScreen != null)
        {
            currentScreen.gameObject.SetActive(true);
            currentScreen.EnterScreen();
        }
    }

    /// <summary>
    /// Dismisses any open modal, then activates the requested one, hands it data, calls its
    /// EnterScreen and makes it currentModal. Nothing opens when the scene has no such modal.
    /// </summary>
    public void OpenModal(ModalScreen.ModalScreens modalType, object data = null)
    {
        ModalScreen modal = FindModal(modalType);
        if (modal == null)
            return;

        if (currentModal != null)
            DismissModal(true);

        modal.gameObject.SetActive(true);
        modal.SetObjectData(data);
        modal.EnterScreen();
        currentModal = modal;
    }

    /// <summary>
    /// Calls the open modal's LeaveScreen and clears currentModal. Modals do not hide themselves,
    /// so with hide true the modal's object is deactivated too; with false it stays showing.
    /// </summary>
    public void DismissModal(bool hide)
    {
        if (currentModal == null)
            return;

        ModalScreen modal = currentModal;
        currentModal = null;
        modal.LeaveScreen();
        if (hide)
            modal.gameObject.SetActive(false);
    }

    private GameScreen FindScreen(GameScreens type)
    {
        foreach (GameScreen screen in FindAll<GameScreen>())
        {
            if (screen.screenType == type)
                return screen;
        }
        return null;
    }

    private ModalScreen FindModal(ModalScreen.ModalScreens type)
    {
        foreach (ModalScreen modal in FindAll<ModalScreen>())
        {
            if (modal.screenType == type)
                return modal;
        }
        return null;
    }

    /// <summary>
    /// Components of type T in every loaded scene, inactive ones
    /// included.
    /// </summary>
    private List<T> FindAll<T>() where T : Component
    {
        List<T> found = new List<T>();
        for (int i = 0; i < SceneManager.sceneCount; i++)
        {
            Scene scene = SceneManager.GetSceneAt(i);
            if (!scene.isLoaded)
                continue;

            foreach (GameObject root in scene.GetRootGameObjects())
                found.AddRange(root.GetComponentsInChildren<T>(true));
        }
        return found;
    }
}
