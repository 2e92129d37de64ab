/*
 * Drives a vertical map picker. Each frame, Update turns the panel's y position into a selected
 * index, then maps that index to a scene through indexToScene and to the scene's data through the
 * lookup built in Awake. It shows the map's name, description and top score, and eases the element
 * highlights and the background toward their targets. When nothing is held and the scroll has
 * slowed below DragTherehsold, one tween snaps the panel to the centre of the selected element. A
 * tap or the play button calls ButtonPressed, which loads the scene if the map is unlocked.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using I2.Loc;
using UnityEngine;
using UnityEngine.UI;

public class MapScreen : GameScreen
{
    public float FlashTime = 1f;
    public Image Background;
    /// <summary>
    /// Index into indexToScene of the element at the centre line; Update rewrites it every frame.
    /// </summary>
    public int currentIndex;
    public int DragTherehsold;
    public Image[] Elements;
    public float Size = 950f;
    private bool snapStarted;
    public Text MapDescription;
    public Text MapName;
    public Text MapScore;
    public List<MapData> Maps = new List<MapData>();
    public Color OffColor;
    public RectTransform Panel;
    public Button PlayButton;
    public ScrollRect ScrollRect;
    private Vector2 startPosition;
    private Tween tween;

    private bool isOpen;

    /// <summary>
    /// Turns a selection index into a scene, from 0 for Desert to 4 for Clean; Update and
    /// ButtonPressed both index it with currentIndex.
    /// </summary>
    protected readonly GameManager.GameScene[] indexToScene = new[]
    {
        GameManager.GameScene.Desert,
        GameManager.GameScene.Winter,
        GameManager.GameScene.Arena,
        GameManager.GameScene.Diekar,
        GameManager.GameScene.Clean
    };

    /// <summary>
    /// Set by EnterScreen so the first element shows as selected whatever the panel position; a
    /// mouse press or any touch clears it.
    /// </summary>
    private bool firstElementSelected;
    private readonly Dictionary<GameManager.GameScene, MapData> sceneToMapData = new Dictionary<GameManager.GameScene, MapData>();

    /// <summary>
    /// Each Scene may appear only once in Maps, because Dictionary.Add throws on a repeated key.
    /// </summary>
    protected void Awake()
    {
        foreach (var mapData in Maps)
        {
            sceneToMapData.Add(mapData.Scene, mapData);
        }
    }
    
    protected void Update()
    {
        var nOfElements = ScrollRect.content.childCount;
        var size = Size;
        // Shifts the panel position into the range 0 to size, so a panel at y = 0 reads as halfway
        // along.
        float currentPos = Panel.anchoredPosition.y + size * 0.5f;
        // With Size 950 and five children, elementSize is 190. At y = 0, currentPos is 475 and the
        // index is 2 (2.5 truncated). At y = -380, currentPos is 95 and the index is 0.
        float elementSize = size / nOfElements;
        
        //save old index
        int oldIndex = currentIndex;
        //calculate current element
        if (firstElementSelected)
            currentIndex = 0;
        else
            currentIndex = (int) Mathf.Clamp(currentPos / elementSize, 0, nOfElements - 1);
        
        //if there's a change, play a sound
        if (currentIndex != oldIndex)
            Singleton<SfxManager>.Instance.PlaySFXAt(SfxManager.Type.Button, 0.5f, Vector3.zero);

        MapData data;
        var scene = indexToScene[currentIndex];
        // A scene with no entry in Maps leaves the texts, buttons and background as they were.
        if (sceneToMapData.TryGetValue(scene, out data))
        {
            MapName.text = data.Name;
            MapDescription.text = data.Description;
            MapScore.text = ScriptLocalization.Get("UI/TopScore") + " " + GameManager.GetTopScore(scene);
            PlayButton.gameObject.SetActive(!data.Locked);
            MapScore.gameObject.SetActive(!data.Locked);
            // Each channel moves at most 3 per unscaled second, so a full 0 to 1 change takes
            // about a third of a second, whatever Time.timeScale is.
            Background.color = MoveTowardsColor(Background.color, data.BackgroundColor, Time.unscaledDeltaTime*3);

        }

        //update elements colors
        for (var i = 0; i < Elements.Length; i++)
        {
            var color = i != currentIndex ? OffColor : Color.white;
            Elements[i].color = MoveTowardsColor(Elements[i].color, color, Time.unscaledDeltaTime*3);

            var scale = Elements[i].rectTransform.localScale;
            // The selected element grows to 1.4; at 3 per second, the 0.4 change takes about 0.13
            // seconds.
            var newScale = Vector3.one * (i != currentIndex ? 1f : 1.4f);
            scale = Vector3.MoveTowards(scale, newScale, Time.unscaledDeltaTime*3);
            Elements[i].rectTransform.localScale = scale;
        }

        //if we touch the screen, cancel the tween and make the speed velocity zero
        //the player is selecting the item manually
        if (Input.GetMouseButton(0))
        {
            //kill the current animation
            tween.Kill();
            //nullify the velocity
            ScrollRect.velocity = Vector2.zero;
            snapStarted = false;
            firstElementSelected = false;
        }
        else if (Mathf.Abs(ScrollRect.velocity.magnitude) < DragTherehsold && !snapStarted)
        {
            //first kill the scroll
            ScrollRect.velocity = Vector2.zero;
            //start animation
            var newPos = Panel.anchoredPosition;
            //we want the middle of this element as the position
            newPos.y = (currentIndex * elementSize - (size - elementSize) * 0.5f);
            // Only one snap starts per release, because snapStarted is set below and cleared only
            // by a new touch.
            tween = Panel.DOAnchorPos(newPos, 1);
            //set flag
            snapStarted = true;
        }

        //clamp anchor position
        var position = Panel.anchoredPosition;
        // Limits y to plus or minus half the size, ±475 for 950. With five elements, snap targets
        // run from -380 for index 0 to 380 for index 4, so every target lies inside this range.
        position.y = Mathf.Clamp(position.y, size * -0.5f, size * 0.5f);
        Panel.anchoredPosition = position;
        
        //back button
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            // Escape always leads to the InGame screen.
            Singleton<ScreenManager>.Instance.ChangeScreen(GameScreens.InGame);
        }
    }

    protected void LateUpdate()
    {
        //for touch and for mouse
        if (Input.touchCount > 0)
        {
            var touch = Input.GetTouch(0);
            // Any touch ends the forced first-element selection set by EnterScreen.
            firstElementSelected = false;

            if (touch.phase == TouchPhase.Began)
            {
                startPosition = touch.position;
            }
            // Counts as a tap only if the finger ends where it began; any movement beyond
            // Mathf.Epsilon is left to the scroll view.
            if (touch.phase == TouchPhase.Ended && Vector2.Distance(startPosition, touch.position) < Mathf.Epsilon)
            {
                ButtonPressed();
            }
            
        }
    }


    public override void EnterScreen()
    {
        // Sets every element to OffColor so the easing in Update starts from the unselected
        // colour.
        screenType = GameScreens.MapSelection;
        for (var i = 0; i < Elements.Length; i++)
        {
            Elements[i].color = OffColor;
        }
        firstElementSelected = true;
    }

    public override void LeaveScreen(GameScreens newOne)
    {
        ScreenTransition();
        ExitScreen();
    }

    /// <summary>
    /// This method is executed when PlayButton is pressed.
    /// </summary>
    public void ButtonPressed()
    {
        MapData data;
        var scene = indexToScene[currentIndex];
        // Nothing loads when the scene has no entry in Maps or its map is locked; Update already
        // hides the play button for locked maps.
        if (sceneToMapData.TryGetValue(scene, out data))
        {
            if (!data.Locked)
            {
                LeaveScreen(GameScreens.InGame);
                Singleton<GameManager>.Instance.ChangeScene(scene);
            }
        }
        Singleton<Arena>.Instance.SceneSetup();
        DiekarGameplay.instance.Setup();
    }

    /// <summary>
    /// Steps each RGBA channel on its own by at most delta, so the result reaches the target
    /// exactly and never overshoots it.
    /// </summary>
    private Color MoveTowardsColor(Color current, Color target, float delta)
    {
        return new Color(
            Mathf.MoveTowards(current.r, target.r, delta),
            Mathf.MoveTowards(current.g, target.g, delta),
            Mathf.MoveTowards(current.b, target.b, delta),
            Mathf.MoveTowards(current.a, target.a, delta));
    }

    /// <summary>
    /// One map entry, editable in the inspector; Locked hides the play button and score and stops
    /// ButtonPressed from loading the scene.
    /// </summary>
    [Serializable]
    public class MapData
    {
        public Color BackgroundColor;
        public string Description;
        public bool Locked;
        public string Name;
        public GameManager.GameScene Scene;
    }
}
