// Scene 1, the main scene: every manager, screen and modal the game's code finds or reads, the
// item catalogues with their prefabs, and the camera. GameManager.Awake loads the Desert level on
// top of it and spawns the player's car and gear under the scene's first root object.
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Example
{
    /// <summary>
    /// Builds the main scene in code as a static helper: Build creates every root object in a fixed
    /// order and hands the objects one step makes to the steps after it, so the order of its calls
    /// matters.
    /// </summary>
    public static class MainScene
    {
        /// <summary>
        /// CarCount and GearCount size every car and gear array in Items. They also set the
        /// purchase ids: cars take 0 to 59 and gears take 60 to 98, because the gear ids start at
        /// CarCount. The last two slots of each list (cars 58 and 59, gears 37 and 38) are marked
        /// Mysterious in Items and are the targets of the UnlockableManager entries in Managers.
        /// </summary>
        public const int CarCount = 60, GearCount = 39;

        /// <summary>
        /// Later steps read what earlier steps return. Camera gives the flash holder and the camera
        /// component, Audio gives the music source, and Screens gives the in-game screen whose
        /// startMissions GameManager needs. The managers and the ad SDK come last.
        /// </summary>
        public static void Build()
        {
            // The layer setup runs first, before the collision loop below reads
            // Example.Build.EnemyCarSensor and EnemyCars.
            Example.Build.Layers();
            Physics.queriesHitTriggers = false; // the project's physics setting: the gear's rays pass through triggers
            // The project's collision matrix: the busted sensor meets enemy cars only (rockets fly through it).
            for (int layer = 0; layer < 32; layer++) Physics.IgnoreLayerCollision(Example.Build.EnemyCarSensor, layer, layer != Example.Build.EnemyCars);

            // The first root: ItemsSetup parents the player's car and gear here.
            Example.Build.Go("GameRoot");

            // The camera script is kept because the light flash is attached to it below and
            // GameManager takes its Camera component.
            var camera = Camera();
            // This is the standalone "Music" AudioSource, not one of the MusicManager's sources;
            // it becomes game.musicSource.
            var audio = Audio();
            Particles();
            Items();

            // The root canvas. Screens later adds the ScreenManager to it and puts every screen
            // and modal under it.
            var canvas = Example.Build.Go("Canvas", null, typeof(RectTransform), typeof(Canvas), typeof(CanvasScaler), typeof(GraphicRaycaster));
            Example.Build.Go("EventSystem", null, typeof(UnityEngine.EventSystems.EventSystem), typeof(UnityEngine.EventSystems.StandaloneInputModule));
            // The camera gets both the flash object and a CanvasGroup on that object, and the
            // Image gives it something to draw.
            var flash = Blank.UI("LightFlash", canvas.transform);
            camera.lightFlash = flash;
            camera.lightFlashCanvas = flash.AddComponent<CanvasGroup>();
            flash.AddComponent<Image>();
            // The flash is switched off only after its components are added, so it starts hidden.
            flash.SetActive(false);
            // This debug text sits directly under the canvas, not under a screen.
            Blank.UIText("FirebaseToken", canvas.transform).gameObject.AddComponent<FirebaseDebug>();
            // The Arena component is created here, but Screens fills its HUD texts and spawn
            // settings once the in-game screen exists to parent them.
            var arena = Example.Build.Go("Arena").AddComponent<Arena>();
            // The arena's managers sit beside it: SceneSetup reads them while the arena is still loading.
            var kills = arena.gameObject.AddComponent<ArenaKillManager>();
            // killNumber and spawnNumber are both four entries long, so they line up by index:
            // entry 2 pairs 6 with 8.
            kills.killNumber = new[] { 0, 3, 6, 10 };
            kills.spawnNumber = new[] { 4, 6, 8, 10 };
            // Both skull arrays are five entries long and line up the same way: entry 3 pairs 5
            // with 8.
            var skulls = arena.gameObject.AddComponent<ArenaSkullManager>();
            skulls.skullNumber = new[] { 0, 1, 3, 5, 7 };
            skulls.spawnNumber = new[] { 4, 5, 6, 8, 10 };
            // Screens builds the whole UI and returns the in-game screen. Its startMissions is
            // copied into GameManager on the next lines, so this call must come first.
            var inGame = Screens(canvas, arena);

            var game = Example.Build.Go("GameManager").AddComponent<GameManager>();
            game.gameCamera = camera._camera;
            game.startMissions = inGame.startMissions;
            game.carMaxDamage = 200;
            // The material is given the name "Exploded".
            game.explodedMaterial = Blank.Material("Exploded");
            // Twenty engine clips, named Engine0 to Engine19 by index.
            game.engineSound = Example.Build.Many(20, i => Blank.Clip("Engine" + i));
            game.enemyEngineSound = Blank.Clip("EnemyEngine");
            game.musicSource = audio;
            // Four background colours, gray, green, blue and purple, are kept in the same order
            // for cars and gears.
            game.carsBgColors = new[] { new Color(0.5f, 0.5f, 0.5f), new Color(0.2f, 0.6f, 0.2f), new Color(0.2f, 0.3f, 0.8f), new Color(0.6f, 0.2f, 0.7f) };
            // Clone gives gears their own array with the same four colours, so writing one entry
            // of either array leaves the other unchanged.
            game.gearsBgColors = (Color[])game.carsBgColors.Clone();
            // The events are listed in rising score order, from 30 to 3250.
            game.SpawnEvents = SpawnEvents();

            // Fourteen counts follow, one per column of the header comment, and they add up to 22.
            // For example, DB and Moto get 3 each, while DA, Man, CA and CB get 2.
            var enemies = Example.Build.Go("EnemyManager").AddComponent<EnemyManager>();
            //                              DB FW BF Ga SB PB DA Le He Man Gift CA CB Moto
            enemies.enemiesToInstantiate = new[] { 3, 1, 1, 1, 1, 1, 2, 1, 1, 2, 1, 2, 2, 3 };

            // Managers and the ad SDK are root objects of their own; none of the earlier steps
            // reads them.
            Managers();
            AdSdk();
        }

        // ---------------------------------------------------------------- camera, audio, particles

        static CameraScript Camera()
        {
            // The camera starts at (66, 100, -66) as a root object.
            var go = Example.Build.Go("Main Camera", null, new Vector3(66, 100, -66), typeof(Camera));
            // The "MainCamera" tag is what lets Unity's Camera.main find this camera.
            go.tag = "MainCamera";
            var cam = go.AddComponent<CameraScript>();
            cam._camera = go.GetComponent<Camera>();
            // Both storm overlays are children of the camera at local z = 5, so they stay in front
            // of it as it moves.
            cam.Sandstorm = Storm("Sandstorm", go.transform);
            cam.Snowstorm = Storm("Snowstorm", go.transform);
            return cam;
        }

        /// <summary>
        /// Builds one hidden storm overlay. The MeshRenderer gets a shared material named after the
        /// storm and starts disabled, so it shows only once something enables it.
        /// </summary>
        static MeshRenderer Storm(string name, Transform parent)
        {
            var r = Example.Build.Add<MeshRenderer>(name, parent, new Vector3(0, 0, 5));
            r.sharedMaterial = Blank.Material(name);
            r.enabled = false;
            return r;
        }

        /// <summary>Sound effects, music, drums; returns the GameManager's music source.</summary>
        static AudioSource Audio()
        {
            // The count 2 is passed through to Example.Build.Blanks as it stands.
            var sfx = Example.Build.Go("SfxManager").AddComponent<SfxManager>();
            Example.Build.Blanks(sfx, 2);

            var music = Example.Build.Go("MusicManager").AddComponent<MusicManager>();
            Example.Build.Blanks(music);
            // The loop reads music.menuMusic, ingameMusic and endgameMusic right after
            // Blanks(music), and nothing earlier in this method assigns them. Each source gets a
            // clip named after its own object and is set to loop.
            foreach (var source in new[] { music.menuMusic, music.ingameMusic, music.endgameMusic })
            {
                source.clip = Blank.Clip(source.name);
                source.loop = true;
            }

            // The AudioManager's object is created with an AudioSource, and the next line wires
            // that same component into the manager.
            var manager = Example.Build.Go("AudioManager", null, typeof(AudioSource)).AddComponent<AudioManager>();
            manager.audioSource = manager.GetComponent<AudioSource>();

            // The drums loop on their own AudioSource, added beside the manager.
            var drums = Example.Build.Go("TribalDrumsManager").AddComponent<TribalDrumsManager>();
            drums.drums = drums.gameObject.AddComponent<AudioSource>();
            drums.drums.clip = Blank.Clip("Drums");
            drums.drums.loop = true;
            // The drum values span 0 to 1 and the distances span 20 to 120, assigned as given.
            drums.minValue = 0;
            drums.maxValue = 1;
            drums.minDistance = 20;
            drums.maxDistance = 120;

            // A separate root object holds the clip "Music". This is the source Build gives to
            // GameManager.
            var musicSource = Example.Build.Go("Music").AddComponent<AudioSource>();
            musicSource.clip = Blank.Clip("Music");
            return musicSource;
        }

        static void Particles()
        {
            // The pool object is a child of the manager, and its Transform is stored as the pool.
            var particles = Example.Build.Go("ParticleManager").AddComponent<ParticleManager>();
            particles.particlePool = Example.Build.Go("ParticlePool", particles.transform).transform;
            // There is one count per ParticleManager.Type value, and every count starts at 0.
            particles.particlesToInstantiate = new int[System.Enum.GetValues(typeof(ParticleManager.Type)).Length];
            // Every p* prefab field: pDamageExplosion, pCarSand, pCarWhiteSmoke, ...
            foreach (var f in typeof(ParticleManager).GetFields())
                if (f.FieldType == typeof(GameObject) && f.Name.StartsWith("p"))
                    f.SetValue(particles, Example.Build.Particle(f.Name.Substring(1)));
            // The big explosion is a one-shot that removes itself once it has played.
            var big = particles.pCarBigExplosion.GetComponent<ParticleSystem>().main;
            // ParticleSystem.MainModule is a struct, but Unity's module structs write straight
            // through to the system, so these three settings change the prefab. The effect plays
            // once for 2 seconds, and each particle lives 1 second.
            big.loop = false;
            big.duration = 2;
            big.startLifetime = 1;
            // The auto-destroy component is told which pool type the effect belongs to.
            particles.pCarBigExplosion.AddComponent<ParticleSystemAutoDestroy>().type = ParticleManager.Type.CarBigExplosion;
            particles.pCarBigExplosion.AddComponent<ParticleUtils>();
        }

        // ---------------------------------------------------------------- catalogues

        static void Items()
        {
            // The counts are stored next to the arrays, and every car and gear array below is
            // built with the same CarCount or GearCount length.
            var items = Example.Build.Go("ItemManager").AddComponent<ItemManager>();
            items.carNum = CarCount;
            items.gearNum = GearCount;

            // Each car slot gets its own prefab from Prefabs.PlayerCar, called with the slot
            // index.
            items.carMesh = Example.Build.Many(CarCount, Prefabs.PlayerCar);
            items.carSprite = Example.Build.Many(CarCount, i => Blank.Sprite("Car" + i));
            // The Garbage slot is named "Otomo" and every other slot is named "Car i". The next
            // line then renames the Motorbike slot, so if both indices were the same, "Motorbike"
            // would win.
            items.carName = Example.Build.Many(CarCount, i => i == (int)Autos.Garbage ? "Otomo" : "Car " + i);
            items.carName[Prefabs.Motorbike] = "Motorbike";
            // Garbage and the last two cars (58 and 59) are Mysterious, and car 0 is Common. Every
            // other car casts i % 3 to Rarity, so car 4 gets value 1 and car 5 gets value 2.
            items.carRarity = Example.Build.Many(CarCount, i => i == (int)Autos.Garbage || i >= CarCount - 2 ? ItemManager.Rarity.Mysterious
                : i == 0 ? ItemManager.Rarity.Common : (ItemManager.Rarity)(i % 3));
            // Car 0 is Free. The others cast 1 + i % 4, which gives values 1 to 4: car 1 gets 2,
            // car 3 gets 4 and car 4 gets 1.
            items.carPrice = Example.Build.Many(CarCount, i => i == 0 ? ItemManager.Price.Free : (ItemManager.Price)(1 + i % 4));
            // The three taglines repeat in turn across the cars.
            items.carTagline = Example.Build.Many(CarCount, i => new[] { "More speed", "More agility", "More resistance" }[i % 3]);
            // A car is a gift when i % 7 == 3, which gives 3, 10, 17, 24, 31, 38, 45, 52 and 59:
            // nine cars in all.
            items.carGift = Example.Build.Many(CarCount, i => i % 7 == 3);
            // A car's purchase id is its own index, so the cars fill ids 0 to 59 before the gears
            // start at 60.
            items.carPurchaseId = Example.Build.Many(CarCount, i => i);
            // Car 0 is the free car and gets an empty bundle id; car 7 gets "car7".
            items.carIosBundleId = Example.Build.Many(CarCount, i => i == 0 ? string.Empty : "car" + i);
            // These four stats run from 2 to 5, each shifted by one slot, so car 0 gets speed 2,
            // agility 3, suspensions 4 and traction 5.
            items.carSpeed = Example.Build.Many(CarCount, i => 2 + i % 4);
            items.carAgility = Example.Build.Many(CarCount, i => 2 + (i + 1) % 4);
            items.carSuspensions = Example.Build.Many(CarCount, i => 2 + (i + 2) % 4);
            items.carTraction = Example.Build.Many(CarCount, i => 2 + (i + 3) % 4);
            // These two stats cycle through 2 to 4, so car 0 gets acceleration 2 and resistance 3.
            items.carAcceleration = Example.Build.Many(CarCount, i => 2 + i % 3);
            items.carResistance = Example.Build.Many(CarCount, i => 2 + (i + 1) % 3);

            // The enemy arrays are sized by the enum's SIZE member, and each index is cast back to
            // the enemy value.
            int enemyCount = (int)EnemyManager.Enemy.SIZE;
            items.enemyCarMesh = Example.Build.Many(enemyCount, i => Prefabs.Enemy((EnemyManager.Enemy)i));
            items.enemyCarName = Example.Build.Many(enemyCount, i => ((EnemyManager.Enemy)i).ToString());
            // Every enemy gets 3 in all six stats.
            items.enemyCarSpeed = Example.Build.Many(enemyCount, i => 3);
            items.enemyCarAgility = Example.Build.Many(enemyCount, i => 3);
            items.enemyCarSuspensions = Example.Build.Many(enemyCount, i => 3);
            items.enemyCarTraction = Example.Build.Many(enemyCount, i => 3);
            items.enemyCarAcceleration = Example.Build.Many(enemyCount, i => 3);
            items.enemyCarResistance = Example.Build.Many(enemyCount, i => 3);

            // Each gear slot gets its own prefab from Prefabs.Gear by index.
            items.gearMesh = Example.Build.Many(GearCount, Prefabs.Gear);
            // The gear kinds repeat through Prefabs.GearKinds: gear i uses kind i modulo the
            // number of kinds. Kind-based stats, damage, rate, distance, cooldown and socket, all
            // follow that cycle.
            var kinds = Example.Build.Many(GearCount, i => Prefabs.GearKinds[i % Prefabs.GearKinds.Length]);
            items.gearSprite = Example.Build.Many(GearCount, i => Blank.Sprite("Gear" + i));
            // Gear names are read from the prefabs built two lines above, so this line must stay
            // after the gearMesh assignment.
            items.gearName = Example.Build.Many(GearCount, i => items.gearMesh[i].name);
            // The PlayForEverGear slot and the last two gears (37 and 38) are Mysterious, and
            // gears 0 and 5 are Common. Every other gear casts i % 3, so gear 4 gets value 1.
            items.gearRarity = Example.Build.Many(GearCount, i => i == (int)GearScript.Perks.PlayForEverGear || i >= GearCount - 2 ? ItemManager.Rarity.Mysterious
                : i == 0 || i == 5 ? ItemManager.Rarity.Common : (ItemManager.Rarity)(i % 3));
            // Gears 0 and 5 are Free, matching their Common rarity and the empty bundle ids below.
            // The others use 1 + i % 4.
            items.gearPrice = Example.Build.Many(GearCount, i => i == 0 || i == 5 ? ItemManager.Price.Free : (ItemManager.Price)(1 + i % 4));
            items.gearTagline = Example.Build.Many(GearCount, i => kinds[i].Name);
            // A gear is a gift when i % 5 == 2, which gives 2, 7, 12, 17, 22, 27, 32 and 37: eight
            // gears.
            items.gearGift = Example.Build.Many(GearCount, i => i % 5 == 2);
            // Gear purchase ids continue after the cars: gear 0 gets 60 and gear 38 gets 98, so no
            // car id and gear id overlap.
            items.gearPurchaseId = Example.Build.Many(GearCount, i => CarCount + i);
            items.gearIosBundleId = Example.Build.Many(GearCount, i => i == 0 || i == 5 ? string.Empty : "gear" + i);
            items.gearDamage = Example.Build.Many(GearCount, i => (int)kinds[i].Damage);
            // Rate and damage type are converted through int, so the GearScript and ItemManager
            // enums must keep matching numeric values.
            items.gearRate = Example.Build.Many(GearCount, i => (ItemManager.GearRate)(int)kinds[i].Rate);
            items.gearDamageType = Example.Build.Many(GearCount, i => (ItemManager.GearDamageType)(int)kinds[i].DamageType);
            items.gearActivationDist = Example.Build.Many(GearCount, i => kinds[i].Distance);
            // Only Contact gears get protection, 20 each; all other gears get 0.
            items.gearProtection = Example.Build.Many(GearCount, i => kinds[i].Category == GearScript.Category.Contact ? 20 : 0);
            items.gearCooldown = Example.Build.Many(GearCount, i => (int)kinds[i].Cooldown);
            // Front and Rear map across directly, and any other GearScript socket becomes Center.
            items.gearSocketPos = Example.Build.Many(GearCount, i => kinds[i].Socket == GearScript.GearSocketPos.Front ? ItemManager.GearSocketPos.Front
                : kinds[i].Socket == GearScript.GearSocketPos.Rear ? ItemManager.GearSocketPos.Rear : ItemManager.GearSocketPos.Center);

            // Ownership, ordering and spaces all start empty rather than null.
            items.itemsOwned = new string[0];
            items.carIndexOrdered = new List<int>();
            items.gearIndexOrdered = new List<int>();
            items.carSpacesId = new List<int>();
            items.gearSpacesId = new List<int>();
        }

        /// <summary>Enemies that join as the score passes each target.</summary>
        static List<GameManager.ScoreSpawnEvent> SpawnEvents()
        {
            // There are eleven score targets, and the gap between them grows by 50 each time: 70,
            // 150, 200 and so on up to 550. DeathBuggy appears three times, at 30, 100 and 3250.
            var list = new List<GameManager.ScoreSpawnEvent>();
            void Add(int score, EnemyManager.Enemy e) => list.Add(new GameManager.ScoreSpawnEvent { TargetScore = score, EnemyToSpawn = e });
            Add(30, EnemyManager.Enemy.DeathBuggy);
            Add(100, EnemyManager.Enemy.DeathBuggy);
            Add(250, EnemyManager.Enemy.FireWall);
            Add(450, EnemyManager.Enemy.BossFoot);
            Add(700, EnemyManager.Enemy.DeathBuggyAlt);
            Add(1000, EnemyManager.Enemy.SoundBarrier);
            Add(1350, EnemyManager.Enemy.PeaceBringer);
            Add(1750, EnemyManager.Enemy.Helicopter);
            Add(2200, EnemyManager.Enemy.Gargantua);
            Add(2700, EnemyManager.Enemy.Leviathan);
            Add(3250, EnemyManager.Enemy.DeathBuggy);
            return list;
        }

        // ---------------------------------------------------------------- screens

        static T Screen<T>(Transform canvas, GameScreens type, bool active = false) where T : GameScreen
        {
            // The screen object is named after its component type, so the object names follow the
            // class names.
            var screen = Blank.UI(typeof(T).Name, canvas).AddComponent<T>();
            screen.screenType = type;
            // Only the in-game screen passes active = true; every other screen starts hidden.
            screen.gameObject.SetActive(active);
            return screen;
        }

        /// <summary>
        /// Every modal starts inactive, and the caller wires its buttons afterwards.
        /// </summary>
        static T Modal<T>(Transform canvas, ModalScreen.ModalScreens type) where T : ModalScreen
        {
            var modal = Blank.UI(typeof(T).Name, canvas).AddComponent<T>();
            modal.screenType = type;
            modal.gameObject.SetActive(false);
            return modal;
        }

        /// <summary>
        /// The button is returned so that callers can store it or its Image as a field.
        /// </summary>
        static Button Click(string name, Transform parent, UnityEngine.Events.UnityAction action)
        {
            var button = Blank.UIButton(name, parent);
            button.onClick.AddListener(action);
            return button;
        }

        /// <summary>Every screen and modal under the canvas (which holds the ScreenManager); returns the in-game screen.</summary>
        static InGameScreen Screens(GameObject canvas, Arena arena)
        {
            // The canvas holds the ScreenManager, and every screen and modal below is a child of
            // it.
            var c = canvas.transform;
            canvas.AddComponent<ScreenManager>();

            var settings = Screen<SettingsScreen>(c, GameScreens.Settings);
            // These lambdas read NativeOSManager.Instance only when clicked. NativeOSManager is
            // created later, in Managers, and it exists by the time anyone can tap these buttons.
            Click("SignInButton", settings.transform, () => NativeOSManager.Instance.InitializeGameCenter());
            Click("LeaderboardButton", settings.transform, () => NativeOSManager.Instance.OpenGameCenter());
            // Each switch stores its Toggle and sends the new bool to the matching setter.
            settings.muteToggle = Switch("MuteToggle", settings.transform, settings.SetMute);
            settings.batterySaverToggle = Switch("BatterySaverToggle", settings.transform, settings.SetBatterySaver);
            settings.touchPressureToggle = Switch("TouchPressureToggle", settings.transform, settings.SetTouchPressure);
            Click("RestoreButton", settings.transform, settings.RestorePurchases);
            Click("SettingsBackButton", settings.transform, settings.GoBack);

            // The in-game HUD and its pre-start menu.
            var inGame = Screen<InGameScreen>(c, GameScreens.InGame, true);
            var t = inGame.transform;
            // The in-game screen keeps the settings screen's GameObject, not its component.
            inGame.Settings = settings.gameObject;
            // The start buttons share one parent. Shop later finds "WeaponsButton" under that
            // parent by name.
            inGame.startButtons = Blank.UI("StartButtons", t);
            Click("StartButton", inGame.startButtons.transform, inGame.StartGame);
            // The map and cars buttons are kept so that their Images can be stored on the screen.
            var map = Click("MapButton", inGame.startButtons.transform, inGame.OpenMapScreen);
            inGame.selectMapBtnImg = map.GetComponent<Image>();
            var cars = Click("CarsButton", inGame.startButtons.transform, inGame.OpenCarsScreen);
            inGame.selectItemBtnImg = cars.GetComponent<Image>();
            Click("WeaponsButton", inGame.startButtons.transform, inGame.OpenWeaponsScreen);
            Click("OptionsButton", inGame.startButtons.transform, inGame.OpenOptionsScreen);
            // DriveInfo holds the pause button and the score and cash texts. The flying oil drops
            // later use it as their layer, and the cash text as their target.
            inGame.driveInfo = Blank.UI("DriveInfo", t);
            Click("PauseButton", inGame.driveInfo.transform, inGame.PauseButton);
            inGame.scoreTxt = Blank.UIText("Score", inGame.driveInfo.transform);
            inGame.cashTxt = Blank.UIText("Cash", inGame.driveInfo.transform);
            // The score and cash RectTransforms are taken from the text components just made.
            inGame.scoreRectTransform = inGame.scoreTxt.rectTransform;
            inGame.cashRectTransform = inGame.cashTxt.rectTransform;
            // The checkpoint group is built with its text and then hidden.
            inGame.checkPoint = Blank.UI("CheckPoint", t);
            Blank.UIText("CheckPointText", inGame.checkPoint.transform);
            inGame.checkPoint.SetActive(false);
            inGame.wastedScreen = Blank.UI("Wasted", t);
            inGame.wastedBg = Blank.UIImage("WastedBg", inGame.wastedScreen.transform);
            inGame.wastedImg = Blank.UIImage("WastedImg", inGame.wastedScreen.transform);
            inGame.wastedTransform = inGame.wastedImg.transform;
            // The wasted colours go from fully transparent white to black at 60% opacity.
            inGame.wastedStartColor = new Color(1, 1, 1, 0);
            inGame.wastedEndColor = new Color(0, 0, 0, 0.6f);
            inGame.checkpoinTextColor = Color.white;
            // This object is also what Build copies into GameManager.startMissions.
            inGame.startMissions = StartMissions(t);
            StarSystem(t);
            // inGame.logo and inGame.WinterGradient are used below, and this method does not
            // assign either of them before that use.
            Example.Build.Blanks(inGame);
            // Language fixes: the logo, the title's offset and size, a 3D label's size.
            var swap = inGame.logo.AddComponent<LogoSwap>();
            // The logo swap works on the logo's own Image.
            swap.logoToSwap = inGame.logo.GetComponent<Image>();
            Example.Build.Blanks(swap);
            // The title is under startButtons, and three components adjust it per language group:
            // height offsets 2, 4 and 6, and font sizes 40, 36 and 32.
            var title = Blank.UIText("Title", inGame.startButtons.transform);
            var offset = title.gameObject.AddComponent<FontFixes>();
            offset.textRect = title.rectTransform;
            (offset.europeanFontHeightFix, offset.russianFontHeightFix, offset.chineseFontHeightFix) = (2, 4, 6);
            var size = title.gameObject.AddComponent<FontSizeFixesUI>();
            size.textLabel = title;
            (size.europeanFontSizeFix, size.russianFontSizeFix, size.chineseFontSizeFix) = (40, 36, 32);
            var align = title.gameObject.AddComponent<AlignFix>();
            align.textToAlign = title;
            align.align = AlignFix.Alignment.MiddleUp;
            // The 3D label has a TextMesh, and its size factors are 1.1, 0.9 and 0.8.
            var size3D = Example.Build.Go("Label3D", t, typeof(TextMesh)).AddComponent<FontSizeFixes>();
            size3D.textLabel = size3D.GetComponent<TextMesh>();
            (size3D.europeanFontSizeFix, size3D.russianFontSizeFix, size3D.chineseFontSizeFix) = (1.1f, 0.9f, 0.8f);
            // The winter gradient is hidden from the start.
            inGame.WinterGradient.SetActive(false);

            var loading = Screen<LoadingScreen>(c, GameScreens.LoadingScreen);
            // The loading screen's one image is its child "Image".
            loading.Image = Blank.UIImage("Image", loading.transform);

            var mapScreen = Screen<MapScreen>(c, GameScreens.MapSelection);
            MapScreen(mapScreen);

            // Gift keeps both the buy button and its GameObject, and its play button starts a run
            // with the won vehicle.
            var gift = Screen<GiftScreen>(c, GameScreens.Gift);
            gift.backButton = Click("BackButton", gift.transform, gift.ReturnToMenu);
            gift.buyButton = Click("BuyButton", gift.transform, gift.GetItem);
            gift.buyButtonObj = gift.buyButton.gameObject;
            Click("PlayButton", gift.transform, gift.StartGameWithWonVehicle);
            gift.defaultBgColor = Color.gray;
            Example.Build.Blanks(gift);

            var freeGift = Screen<FreeGiftScreen>(c, GameScreens.FreeGift);
            freeGift.returnButton = Click("ReturnButton", freeGift.transform, freeGift.GoBack);
            // The free gift screen gets its own oil drop prefab, built separately from the in-game
            // one.
            freeGift.oilDrop = OilDropPrefab("FreeGiftOil");
            Example.Build.Blanks(freeGift);

            var oil = Screen<OilScreen>(c, GameScreens.OilSelection);
            // There is one element per IdToData key, and n fills the array in the order the keys
            // are enumerated.
            oil.OilElements = new OilScreen.OilElement[OilScreen.IdToData.Count];
            int n = 0;
            foreach (var id in OilScreen.IdToData.Keys)
            {
                // index is copied on each pass before n++ runs. Without that copy, every Buy
                // lambda would capture n and see its final value, the key count, when clicked.
                int index = n;
                oil.OilElements[n++] = new OilScreen.OilElement { BundleId = id, PriceField = Blank.UIText("Price" + index, oil.transform) };
                Click("Buy" + index, oil.transform, () => oil.BuyOilButtonPressed(index));
            }
            Click("BackButton", oil.transform, oil.GoBackButton);
            // The oil list's Scrollbar is created as its own child of the screen.
            oil.Scrollbar = Blank.UI("Scrollbar", oil.transform).AddComponent<Scrollbar>();
            Example.Build.Blanks(oil);

            var reload = Screen<ReloadScreen>(c, GameScreens.Reload);
            Example.Build.Blanks(reload);
            // The reload sound is read right after Blanks(reload), and nothing in this method
            // assigns it. It gets the clip "Reload".
            reload.reloadSfx.clip = Blank.Clip("Reload");
            ResultScreen(c);

            var shop = Screen<ShopScreen>(c, GameScreens.Shop);
            // Shop is wired before Blanks(shop), and it needs the start buttons that were built
            // above.
            Shop(shop, inGame);
            Example.Build.Blanks(shop);

            // The pause modal has only a resume button.
            var pause = Modal<ModalPause>(c, ModalScreen.ModalScreens.ModalPause);
            Click("ResumeButton", pause.transform, pause.Resume);
            var bundle = Modal<ModalBundle>(c, ModalScreen.ModalScreens.ModalBundle);
            // The bundle modal stores both of its buttons.
            bundle.bundleBuyBtn = Click("BuyButton", bundle.transform, bundle.BuyBundle);
            bundle.backBtn = Click("BackButton", bundle.transform, bundle.DismissButton);
            Example.Build.Blanks(bundle);

            // The mission banner, the pop-up message and the flying oil drops.
            var missions = Blank.UI("MissionsModal", c).AddComponent<MissionsModal>();
            // The mission banner and the message manager are direct children of the canvas, and
            // Blanks fills them.
            Example.Build.Blanks(missions);
            var messages = Blank.UI("ModalManager", c).AddComponent<ModalManager>();
            Example.Build.Blanks(messages);
            var oilDrop = Blank.UI("OilDrop", c).AddComponent<OilDrop>();
            // Oil drops appear inside the drive info layer and fly to the cash text.
            oilDrop.oilDropImg = OilDropPrefab("OilDropImg");
            oilDrop.inGameLayer = inGame.driveInfo;
            oilDrop.oilDropFinalPos = inGame.cashTxt.transform;

            // The arena's HUD counters (Arena itself lives in this scene: stars and the map read it).
            arena.arenaData = Blank.UI("ArenaData", t);
            // The three HUD counters are children of ArenaData, which sits under the in-game
            // screen.
            arena.killText = Blank.UIText("Kills", arena.arenaData.transform);
            arena.enemiesText = Blank.UIText("Enemies", arena.arenaData.transform);
            arena.carsInGameText = Blank.UIText("CarsInGame", arena.arenaData.transform);
            // The numbers are assigned as given: 3 seconds without enemies, a spawn frequency of 5
            // and 2 cars at spawn. Spawning is set to follow kills.
            arena.secondsWithoutEnemies = 3;
            arena.spawnFrequency = 5;
            arena.carsAtSpawn = 2;
            arena.enemiesSpawnFactor = Arena.SpawnFactor.ByKills;
            // The arena's barrel trap comes from the component on the prefab that LevelScenes
            // builds.
            arena.barrelTrapPrefab = LevelScenes.BarrelTrapPrefab().GetComponent<BarrelTrap>();
            // Build copies this screen's startMissions into GameManager.
            return inGame;
        }

        /// <summary>The shop's buttons, under the one object it hides while a purchase runs; the weapons button opens it on the gears.</summary>
        static void Shop(ShopScreen shop, InGameScreen inGame)
        {
            // All shop buttons go under this one object, so hiding it hides them all.
            shop.buttons = Blank.UI("ShopButtons", shop.transform);
            var b = shop.buttons.transform;
            Click("PreviousButton", b, shop.PreviousItem);
            Click("NextButton", b, shop.NextItem);
            Click("CarsGearsButton", b, shop.SwitchItems);
            // The choose and buy buttons are stored as GameObjects.
            shop.chooseButton = Click("ChooseButton", b, shop.ChooseItem).gameObject;
            shop.buyButton = Click("ShopBuyButton", b, shop.BuyItem).gameObject;
            Click("ShopBackButton", b, shop.GoBack);
            // Transform.Find with a plain name searches only direct children, so this depends on
            // "WeaponsButton" being created directly under startButtons before Shop runs. The
            // listener is added next to OpenWeaponsScreen.
            inGame.startButtons.transform.Find("WeaponsButton").GetComponent<Button>().onClick.AddListener(() => shop.ShowItems(true));
        }

        /// <summary>
        /// Creates a bare Toggle whose onValueChanged passes the new bool to the given action.
        /// </summary>
        static Toggle Switch(string name, Transform parent, UnityEngine.Events.UnityAction<bool> action)
        {
            var toggle = Blank.UI(name, parent).AddComponent<Toggle>();
            toggle.onValueChanged.AddListener(action);
            return toggle;
        }

        /// <summary>The screen a run ends on, and its ways on: another run, the gift screens and the oil shop.</summary>
        static void ResultScreen(Transform canvas)
        {
            // The result screen is built locally; its four buttons are its only wiring.
            var result = Screen<ResultScreen>(canvas, GameScreens.Result);
            Click("PlayAgainButton", result.transform, result.PlayAgain);
            Click("GiftButton", result.transform, result.OpenGiftScreen);
            Click("FreeGiftButton", result.transform, result.OpenFreeGiftScreen);
            Click("OilButton", result.transform, result.OpenOilScreen);
        }

        /// <summary>
        /// This prefab is built twice, as "FreeGiftOil" and "OilDropImg", each with an Image that
        /// shows the sprite "Oil".
        /// </summary>
        static GameObject OilDropPrefab(string name)
        {
            var drop = Example.Build.Prefab(name, typeof(RectTransform), typeof(Image));
            drop.GetComponent<Image>().sprite = Blank.Sprite("Oil");
            return drop;
        }

        static GameObject StartMissions(Transform parent)
        {
            // The mission panel's GameObject, not its component, is returned.
            var start = Blank.UI("StartMissions", parent).AddComponent<StartMissionsManager>();
            Example.Build.Blanks(start);
            return start.gameObject;
        }

        static void StarSystem(Transform parent)
        {
            var stars = Blank.UI("StarSystem", parent).AddComponent<StarSystem>();
            // The star system gets a CanvasGroup, and Blanks is given 8.
            stars.gameObject.AddComponent<CanvasGroup>();
            Example.Build.Blanks(stars, 8);
            // In Unity, an Image's fillAmount only takes effect when the Image type is Filled.
            stars.barImg.type = Image.Type.Filled;
        }

        static void MapScreen(MapScreen map)
        {
            // The panel is the ScrollRect's content, so dragging the scroll view moves the panel
            // that holds the map images.
            map.Background = Blank.UIImage("Background", map.transform);
            map.ScrollRect = Blank.UI("Scroll", map.transform).AddComponent<ScrollRect>();
            map.Panel = Blank.UI("Panel", map.ScrollRect.transform).GetComponent<RectTransform>();
            map.ScrollRect.content = map.Panel;
            GameManager.GameScene[] scenes = { GameManager.GameScene.Desert, GameManager.GameScene.Winter, GameManager.GameScene.Arena,
                GameManager.GameScene.Diekar, GameManager.GameScene.Clean };
            // Elements and Maps follow the same order of five scenes, so Elements[i] and Maps[i]
            // describe the same level.
            map.Elements = Example.Build.Many(scenes.Length, i => Blank.UIImage(scenes[i].ToString(), map.Panel));
            foreach (var scene in scenes)
                map.Maps.Add(new MapScreen.MapData { Scene = scene, Name = scene.ToString(), Description = scene + " level", BackgroundColor = Color.gray });
            // The numbers are assigned as given: size 950 and drag threshold 10. Off elements are
            // white at half opacity.
            map.Size = 950;
            map.DragTherehsold = 10;
            map.OffColor = new Color(1, 1, 1, 0.5f);
            map.PlayButton = Click("PlayButton", map.transform, map.ButtonPressed);
            Example.Build.Blanks(map);
        }

        // ---------------------------------------------------------------- ad SDK

        /// <summary>
        /// The ad SDK's manager and its interstitial panel (a RawImage under the SDK's canvas beside a
        /// Background; child 0 the close button), and the invoker that asks for an ad at start.
        /// </summary>
        static void AdSdk()
        {
            // The SDK canvas and its panels are children of the SDK manager's object.
            var sdk = Example.Build.Go("symeFenSDKManager").AddComponent<symeFenSDKManager>();
            var canvas = Blank.UI("SDKCanvas", sdk.transform);
            canvas.AddComponent<Canvas>();
            // The Background's RawImage starts inactive.
            Blank.UI("Background", canvas.transform).AddComponent<RawImage>().gameObject.SetActive(false);
            sdk.interstitialPanel = Blank.UI("InterstitialPanel", canvas.transform);
            // The panel's own RawImage receives the ad picture.
            sdk.interstitialPanel.AddComponent<RawImage>();
            // A tap on the ad's image opens the shown campaign's store page.
            sdk.interstitialPanel.AddComponent<Button>().onClick.AddListener(() => ((AdManager)sdk.adManager).currentAd.OpenUrl());
            // The close button calls the static AdCampaign.DismissInterstitial and stores its own
            // Image. It starts hidden.
            var close = Click("CloseButton", sdk.interstitialPanel.transform, AdCampaign.DismissInterstitial);
            close.image = close.GetComponent<Image>();
            close.gameObject.SetActive(false);
            // The whole interstitial panel starts hidden.
            sdk.interstitialPanel.SetActive(false);
            // The invoker is a root object of its own.
            Example.Build.Go("RBInterstitialInvoker").AddComponent<RBInterstitialInvoker>();
        }

        // ---------------------------------------------------------------- managers

        static void Managers()
        {
            // MissionManager takes the quest pool from Quests, three active slots and four
            // category sprites.
            var missions = Example.Build.Go("MissionManager").AddComponent<MissionManager>();
            missions.quest = Quests();
            missions.actQuest = Example.Build.Many(3, i => new MissionManager.ActQuest());
            missions.questCategorySprite = Example.Build.Many(4, i => Blank.Sprite("QuestCategory" + i));

            // MissionManagerV2 takes the missions from Missions and its own four category sprites.
            var missions2 = Example.Build.Go("MissionManagerV2").AddComponent<MissionManagerV2>();
            missions2.Missions = Missions();
            missions2.CategorySprites = Example.Build.Many(4, i => Blank.Sprite("MissionCategory" + i));

            Example.Build.Go("GiftManager").AddComponent<GiftManager>();
            var bundles = Example.Build.Go("BundleManager").AddComponent<BundleManager>();
            // The one bundle unlocks cars 2 and 3 and gears 6 and 7, and gives the OilX3 bonus.
            bundles.bundle = new[]
            {
                new BundleManager.Bundle { name = "Starter Pack", bundleId = "bundle.starter", carsToUnlock = new[] { 2, 3 },
                    gearsToUnlock = new[] { 6, 7 }, bonus = BundleManager.BundleBonus.OilX3 },
            };
            var native = Example.Build.Go("NativeOSManager").AddComponent<NativeOSManager>();
            native.notificationPhrases = new[] { "Your car is waiting", "The desert is calling", "New missions are ready" };
            // The oil purchase ids are copied from the same IdToData keys that the oil screen
            // enumerates, so both lists hold the same ids.
            native.BuyOilBundleIds = new List<string>(OilScreen.IdToData.Keys).ToArray();

            var unlocks = Example.Build.Go("UnlockableManager").AddComponent<UnlockableManager>();
            // The five unlocks point at cars 58 and 59, gears 37 and 38, and the PlayForEverGear
            // slot. These are the items Items marks Mysterious. Each unlock fires on its counter
            // reaching its target, for example 500 oil collected.
            unlocks.unlocks = new List<UnlockableManager.Unlock>
            {
                new UnlockableManager.Unlock { counter = UnlockableManager.Counter.WastedTimes, target = 10, itemType = UnlockableManager.ItemType.Car, itemIndex = CarCount - 2 },
                new UnlockableManager.Unlock { counter = UnlockableManager.Counter.EnemyDestroyed, enemy = EnemyManager.Enemy.Gargantua, target = 3, itemType = UnlockableManager.ItemType.Car, itemIndex = CarCount - 1 },
                new UnlockableManager.Unlock { counter = UnlockableManager.Counter.OilCollected, target = 500, itemType = UnlockableManager.ItemType.Gear, itemIndex = GearCount - 2 },
                new UnlockableManager.Unlock { counter = UnlockableManager.Counter.SniperDestroy, target = 20, itemType = UnlockableManager.ItemType.Gear, itemIndex = GearCount - 1 },
                new UnlockableManager.Unlock { counter = UnlockableManager.Counter.BustedTimes, target = 5, itemType = UnlockableManager.ItemType.Gear, itemIndex = (int)GearScript.Perks.PlayForEverGear },
            };
            Example.Build.Go("ConsumableManager").AddComponent<ConsumableManager>();
            Example.Build.Go("DestructibleManager").AddComponent<DestructibleManager>();

            var diekar = Example.Build.Go("DiekarGameplay").AddComponent<DiekarGameplay>();
            // The Diekar spotlight is a child Light that starts disabled.
            diekar.spotlight = Example.Build.Add<Light>("Spotlight", diekar.transform);
            diekar.spotlight.enabled = false;
            Example.Build.Go("DalnorelGameplay").AddComponent<DalnorelGameplay>();
            // The performance snapshot StartGame times.
            Example.Build.Go("SceneSnapshot").AddComponent<Unity.LiveTune.LT_SceneSnapshot>().snapshotName = "Main";
        }

        /// <summary>
        /// The daily quests: every difficulty offers every category, so three quests of distinct
        /// categories can always be dealt (MissionManager.GetRandomQuest).
        /// </summary>
        static MissionManager.Quest[] Quests()
        {
            // Each difficulty pass scales its counters and prizes by m = d + 1. For example,
            // Distance at d = 2 needs 1500 and pays 60.
            var list = new List<MissionManager.Quest>();
            void Add(MissionManager.QuestType type, int counter, int prize, MissionManager.QuestDifficulty d) =>
                list.Add(new MissionManager.Quest { type = type, counter = counter, prize = prize, difficulty = d });
            // Three passes of eight quests each give 24 quests, and the four enemy quests below
            // bring the pool to 28.
            for (int d = 0; d < 3; d++)
            {
                var diff = (MissionManager.QuestDifficulty)d;
                int m = d + 1;
                Add(MissionManager.QuestType.CollectOil, 20 * m, 20 * m, diff);
                Add(MissionManager.QuestType.GetBarrelExplosion, 3 * m, 25 * m, diff);
                Add(MissionManager.QuestType.DestroyEnemy, 3 * m, 30 * m, diff);
                Add(MissionManager.QuestType.DestroyObject, 5 * m, 20 * m, diff);
                Add(MissionManager.QuestType.Distance, 500 * m, 20 * m, diff);
                Add(MissionManager.QuestType.DistanceWithoutHit, 200 * m, 30 * m, diff);
                Add(MissionManager.QuestType.Time, 60 * m, 20 * m, diff);
                Add(MissionManager.QuestType.TimeWithoutHit, 20 * m, 30 * m, diff);
            }
            // These four enemy-specific quests exist only at the difficulties named here, not at
            // every difficulty.
            Add(MissionManager.QuestType.DestroyDeathbuggy, 3, 40, MissionManager.QuestDifficulty.Medium);
            Add(MissionManager.QuestType.DestroyFirewall, 2, 50, MissionManager.QuestDifficulty.Medium);
            Add(MissionManager.QuestType.DestroyBossfoot, 2, 60, MissionManager.QuestDifficulty.Difficult);
            Add(MissionManager.QuestType.DestroyGargantua, 1, 100, MissionManager.QuestDifficulty.Difficult);
            return list.ToArray();
        }

        /// <summary>
        /// The second missions' catalogue. Binder indices follow MissionManagerV2.CreateBinders:
        /// 0-8 distance, 9-14 time, 15 and on destroy enemy N (15 + (int)Enemy).
        /// </summary>
        static List<Mission.Mission> Missions()
        {
            // Nine missions, each with a single target.
            var list = new List<Mission.Mission>();
            void Add(int binder, int amount, int prize, bool arena = false)
            {
                var m = new Mission.Mission { Prize = prize, forArena = arena };
                // This writes into Targets[0] of a newly constructed Mission, so the Mission
                // constructor must already create at least one target.
                m.Targets[0].BinderIndex = binder;
                m.Targets[0].TargetAmount = amount;
                list.Add(m);
            }
            Add(0, 100, 20);       // travel distance
            Add(2, 60, 25);        // distance on road
            Add(3, 60, 25);        // distance offroad
            Add(5, 40, 30);        // distance without hit
            Add(9, 30, 20);        // seconds on road
            Add(12, 20, 30);       // seconds without hit
            // The binder for an enemy is 15 plus the enemy's enum value, so the enum order sets
            // which binder each enemy mission reads.
            Add(15 + (int)EnemyManager.Enemy.DeathBuggy, 3, 30);
            Add(15 + (int)EnemyManager.Enemy.FireWall, 2, 40);
            // The arena-only mission uses the same DeathBuggy binder as the first one but asks for
            // 10 kills and pays 60.
            Add(15 + (int)EnemyManager.Enemy.DeathBuggy, 10, 60, true);
            return list;
        }
    }
}
