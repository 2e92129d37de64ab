/*
 * Covers the screen while the current level is reset in place. EnterScreen starts the intro
 * fade-in and asks Utils.CallDelayCoroutine to run the outro after 1f. When the intro sequence
 * ends, ReloadLevel raises OnLevelReload and then resets enemies, destructibles, the car, the
 * camera and scene-specific state. The outro switches to the InGame screen, fades the cover out
 * and calls ExitScreen at its end.
 */
using System;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using Object = UnityEngine.Object;

public class ReloadScreen : GameScreen
{
    public Transform logoTransform;
    public Image logoImg,bgImg,haloImg;

    public AudioSource reloadSfx;
    
    public static event Action OnLevelReload;

    private Sequence introSequence, outroSequence;

    public override void EnterScreen()
    {
        screenType = GameScreens.Reload;
        IntroAnimation();
        Utils.CallDelayCoroutine(OutroAnimation, 1f);
        reloadSfx.Play();
    }

    public override void LeaveScreen(GameScreens newOne)
    {
        ScreenTransition();
    }

    void IntroAnimation()
    {
        logoTransform.localScale = new Vector3(0.9f,0.9f,1f);
        logoImg.color = new Color(1f, 1f, 1f, 0f);
        bgImg.color = new Color32(51, 51, 51, 0);
        var haloColor = haloImg.color;
        haloColor.a = 0f;
        haloImg.color = haloColor;

        // The sequence lasts one second: the logo scales from 0.9 to 1 over the whole span, logo
        // and halo fade in within 0.1 s, and the background fades in from 0.5 s to 1 s. The level
        // is therefore reset only once the background is opaque.
        introSequence = DOTween.Sequence();
        // SetUpdate(true) is applied to the sequence that Insert returns, so the intro runs on
        // unscaled time.
        introSequence.Insert(0, logoTransform.DOScale(Vector3.one, 1f)).SetUpdate(true);
        introSequence.Insert(0, logoImg.DOFade(1, 0.1f)).SetUpdate(true);
        introSequence.Insert(0, haloImg.DOFade(1, 0.1f)).SetUpdate(true);
        introSequence.Insert(0.5f, bgImg.DOFade(1, 0.5f)).SetUpdate(true);
        introSequence.OnStepComplete(ReloadLevel);
    }

    void OutroAnimation()
    {
        // Changes the screen first and then fades the cover; ExitScreen runs only after the
        // longest fade, the 0.5 s background fade, has ended.
        Singleton<ScreenManager>.Instance.ChangeScreen(GameScreens.InGame);

        outroSequence=DOTween.Sequence();
        outroSequence.Insert(0,logoImg.DOFade(0,0.10f));
        outroSequence.Insert(0,haloImg.DOFade(0,0.10f));
        outroSequence.Insert(0,bgImg.DOFade(0,0.5f));
        outroSequence.OnStepComplete(()=> ExitScreen());
    }
    
    void ReloadLevel()
    {
        // Subscribers run before any manager is reset.
        if (OnLevelReload != null)
            OnLevelReload();
        
        Singleton<EnemyManager>.Instance.ResetEnemies();
        Singleton<DestructibleManager>.Instance.ResetDestructiblesPos();
        // The car's transform is reset before Init runs.
        CarScript.Instance.ResetTransform();
        CarScript.Instance.Init();
        Singleton<CameraScript>.Instance.ResetCamera();
        if (GameManager.LoadedGameScene == GameManager.GameScene.Diekar)
            HideDiekarTiles();
        if (GameManager.LoadedGameScene == GameManager.GameScene.Arena)
            Singleton<Arena>.Instance.Restart();
        if(GearScript.Instance!=null)
            GearScript.Instance.ResetEmp();
        
        Singleton<GameManager>.Instance.ItemsSetup();
        Singleton<GameManager>.Instance.watchedVideo = false;
        Singleton<UnlockableManager>.Instance.ResetDestructedEnemies();

        //added for mem.leak
        GC.Collect();
    }
    private void HideDiekarTiles()
    {
        // GetTiles is called first, so TileManager.tiles is read only after it has run.
        TileManager.GetTiles();
        for (int i = 0; i < TileManager.tiles.Length; i++)
        {
            TileManager.tiles[i].SetActive(false);
        }
    }
    
}
