/*
 * Boots with the motorbike or a heavy gear chosen in a fresh prefs file, then checks level tools
 * and effects. It builds throwaway objects with Build and Blank and calls editor tools directly:
 * collider removal and replacement, and volume spawning with mesh merging. It then drives an input
 * touch through EngineLoop to check trails, lean and acid scrolling. A second test attaches debug
 * components to a single object, runs one second and checks what each one left behind: Handheld
 * calls, rotation, light state, the GUI label and material alpha. Input is cleared at the end so
 * held keys and touches do not reach later tests.
 */
using System.Linq;
using Example;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class ToolTests
    {
        /// <summary>
        /// Three vertices, all at y 0, so four merged copies give 12 vertices in a flat layer.
        /// </summary>
        static Mesh Triangle()
        {
            return new Mesh { vertices = new[] { Vector3.zero, Vector3.right, Vector3.forward }, triangles = new[] { 0, 1, 2 } };
        }

        [Fact]
        public void LevelToolsAndEffectsWorkFromTheScenesAndTheEditor()
        {
            // The path is set before SetInt so the motorbike choice lands in the file that the
            // boot then reads.
            PlayerPrefs.FilePath = Boot.NewPrefsPath();
            PlayerPrefs.SetInt("ActiveCar", Prefabs.Motorbike);
            Boot.ToPreStart(PlayerPrefs.FilePath);
            var car = CarScript.Instance;
            var spawns = SpawnPoints.Instance.Transforms.Select(p => p.position).ToArray();
            // Any random spawn position must equal one of the spawn point transforms' positions.
            Assert.Contains(SpawnPoints.GetRandomSpawnPosition(), spawns);
            Assert.Equal(TextAnchor.UpperCenter, Object.FindObjectOfType<AlignFix>().textToAlign.alignment);

            // The level's PhysicsManager handed its rocks to physics; editor tools remove and swap colliders, spawn props.
            var loose = GameObject.Find("Rock0");
            Assert.False(loose.GetComponent<Rigidbody>().isKinematic);
            // A null parent puts the tool at the scene root. RemoveCollider acts only on objects
            // listed in lista.
            var remover = Build.Add<RemoveColliderArray>("Remover", null);
            remover.lista.Add(loose);
            remover.RemoveCollider();
            Assert.Null(loose.GetComponent<Collider>());

            var hierarchy = Build.Go("Hierarchy");
            Build.Add<PrefabCreator>("PrefabCreator", null).HierarchyRootObject = hierarchy;
            var level = Build.Go("Level");
            var rock = Build.Go("Rock", Build.Go("Rocks", level.transform).transform, typeof(MeshCollider));
            rock.tag = "Undestructable";
            var rockCopy = Build.Go("Rock (1)", rock.transform.parent, typeof(MeshCollider));
            rockCopy.tag = "Undestructable";
            var finder = Build.Add<MeshFilterFinder>("Finder", null);
            finder.CheckRoot(level);
            // Both children of Rocks carry a MeshCollider, but only "Rock" is expected in the
            // list.
            Assert.Equal(new[] { "Rock" }, finder.GosWithMeshCollider);
            // The swap must still reach "Rock (1)": both objects lose the MeshCollider and gain a
            // BoxCollider.
            finder.ReplaceCollider();
            Assert.Null(rock.GetComponent<MeshCollider>());
            Assert.NotNull(rock.GetComponent<BoxCollider>());
            Assert.Null(rockCopy.GetComponent<MeshCollider>());
            Assert.NotNull(rockCopy.GetComponent<BoxCollider>());

            var dunes = Build.Go("Dunes", null, new Vector3(500, 100, 0), typeof(MeshFilter), typeof(MeshRenderer));
            dunes.transform.localScale = new Vector3(40, 1, 40);
            dunes.layer = Build.Terrain;
            // A unit box centred half a unit down spans local y -1 to 0. With y scale 1 at height
            // 100, the collider's top is at world y 100.
            Build.Box(dunes, new Vector3(0, -0.5f, 0), Vector3.one);
            var spawner = dunes.AddComponent<VolumeSpawner>();
            var prop = Build.Prefab("Cactus", typeof(MeshFilter), typeof(MeshRenderer));
            prop.GetComponent<MeshFilter>().sharedMesh = Triangle();
            prop.GetComponent<MeshRenderer>().sharedMaterial = Blank.Material("Cactus");
            spawner.propList.Add(prop);
            spawner.itemNum = 4;
            spawner.minDist = 1;
            spawner.minScale = spawner.maxScale = 1;
            // Only the terrain layer's bit is set, so placement can hit only the dunes' box.
            spawner.layerMask = 1 << Build.Terrain;
            spawner.combineMesh = true;
            spawner.PopulateLocations();
            // Four props on the dunes' top (y 100), merged into one mesh relative to the holder.
            var props = GameObject.Find("SpawnedProps");
            Assert.Equal(dunes.transform.position, props.transform.position);
            var merged = props.GetComponent<MeshFilter>().sharedMesh;
            // Four props × three vertices = 12. Each vertex sits at y 0 relative to the holder,
            // which is placed at the dunes' position.
            Assert.Equal(12, merged.vertexCount);
            Assert.All(merged.vertices, v => Assert.Equal(0f, v.y, 3));
            // The spawner's shadow settings (both off) reach the merged mesh.
            Assert.Equal(UnityEngine.Rendering.ShadowCastingMode.Off, props.GetComponent<MeshRenderer>().shadowCastingMode);
            Assert.False(props.GetComponent<MeshRenderer>().receiveShadows);
            // Dunes sunk below the ground and a mask no collider is on: no location, nothing to merge.
            dunes.transform.position = new Vector3(500, -100, 0);
            // A mask of 0 matches no layer. No assertion follows, so this call has only to
            // complete.
            spawner.layerMask = 0;
            spawner.PopulateLocations();

            // Effects placed in the scenes, after a turn on the motorbike: skid trails under its wheels,
            // its body leaning, the acid's flowing surface.
            InGameScreen.Instance.StartGame();
            // Holds a touch 10 px from the screen's right edge and 10 px up for the whole 1.5 s
            // run.
            Input.SetTouches(new Touch { position = new Vector2(Screen.width - 10, 10) });
            EngineLoop.Run(1.5f);
            var trails = GameObject.Find("Trails").GetComponentsInChildren<MeshFilter>();
            // At least one trail mesh must have moved more than 20 vertices off the origin.
            Assert.Contains(trails, t => t.sharedMesh.vertices.Count(v => v != Vector3.zero) > 20);
            Assert.True(Quaternion.Angle(Quaternion.identity, car.GetComponent<BikeRotator>().Transform.localRotation) > 5);
            // The offset's x is half of Time.time, checked to two decimals.
            Assert.Equal(Time.time / 2f, GameObject.Find("AcidPool").GetComponent<MeshRenderer>().material.mainTextureOffset.x, 2);
            Input.ClearAll();
        }

        [Fact]
        public void DebugComponentsDoWhatTheirCodeSays()
        {
            PlayerPrefs.FilePath = Boot.NewPrefsPath();
            // Gear 19 is written before the boot, so the active gear carries HeavyMetal.
            PlayerPrefs.SetInt("ActiveGear", 19);
            Boot.ToPreStart(PlayerPrefs.FilePath);
            var heavy = GameManager.Instance.activeGear.GetComponent<HeavyMetal>();
            // Protection is 20 + carResistance / protectionFactor. For example, a resistance of
            // 100 and a factor of 10 give 30.
            Assert.Equal(20 + CarScript.Instance.carResistance / heavy.protectionFactor, heavy.GetComponent<GearScript>().protection);

            // All seven debug components sit on one object, so their per-frame work runs in the
            // same loop.
            var debug = Build.Go("Debug", null, typeof(FPSDisplay), typeof(RotationTest), typeof(Test), typeof(DemoSctipt),
                typeof(TimerManager), typeof(InputManager), typeof(HasBeenTouched));
            var cube = Build.Go("Cube", null, typeof(MeshRenderer));
            cube.GetComponent<MeshRenderer>().sharedMaterial = Blank.Material("Cube");
            cube.AddComponent<alphatest>();
            var sun = Build.Go("Sun", null, typeof(Light));
            sun.AddComponent<Test_MapFuryDirectionalLight>().normalizeLighting = true;
            // Clearing first leaves only the calls made during the next second.
            Handheld.calls.Clear();

            EngineLoop.Run(1f);
            Assert.Equal(new[] { "PlayFullScreenMovie:logoFRS_1024.mp4" }, Handheld.calls);
            Assert.Equal(25f, debug.transform.eulerAngles.y, 0);
            Assert.False(sun.GetComponent<Light>().enabled);
            // The label must begin with 19.9 ms (50 fps) followed by a newline.
            Assert.StartsWith("19.9 ms (50 fps)\n", GUI.lastLabel);
            Input.SetKey(KeyCode.V, true);
            // V is held for exactly one frame, then released before the alpha check.
            EngineLoop.Frame();
            Input.ClearAll();
            Assert.Equal(0.2f, cube.GetComponent<MeshRenderer>().material.color.a, 3);
        }
    }
}
