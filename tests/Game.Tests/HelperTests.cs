/*
 * Tests the shared helpers: the plain, auto-recycling and GameObject pools, GTimer, the
 * GReflections utilities, the AddComponent copy, GMonoDictionary lookups, Utils formatting and
 * conversions, delayed calls, image download with a disk cache, and the OilDrop HUD animation.
 * Most tests call EngineLoop.Reset first, so each starts from a fresh engine state. Delayed and
 * asynchronous work is driven by stepping frames with EngineLoop.
 */
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    public class HelperTests
    {
        /// <summary>
        /// Minimal subclasses that name themselves as the type argument, giving the container and
        /// dictionary tests concrete types.
        /// </summary>
        class Crate : GGameObjectContainer<Crate> { }
        class Marker : GMonoDictionary<Marker> { }

        [Fact]
        public void PoolsHandOutRecycleAndReuse()
        {
            EngineLoop.Reset();
            // The first Get hands out an item and AllRecycled turns false. Once the item is
            // recycled, the next Get hands the same item out again.
            var plain = new GPool<List<int>>(1);
            var a = plain.Get();
            Assert.False(plain.AllRecycled);
            plain.Recycle(a);
            Assert.True(plain.AllRecycled);
            Assert.Same(a, plain.Get());
            var y = new YPool<List<int>>(0);
            y.Recycle(a = y.Get());
            Assert.True(y.AllRecycled);
            Assert.Same(a, y.Get());

            var auto = new GAutoRecyclePool<List<int>>(0);
            // RecycleAll takes back items nobody returned, and the next Get reuses the first one.
            a = auto.Get();
            auto.Get();
            auto.RecycleAll();
            Assert.True(auto.AllRecycled);
            Assert.Same(a, auto.Get());
            // An item still held at RecycleAll and recycled by its user later is handed out once.
            auto.RecycleAll();
            auto.Recycle(a);
            // Three Gets must yield three different lists. An item taken back by RecycleAll and
            // then recycled again by its user must not appear twice.
            Assert.Equal(3, new[] { auto.Get(), auto.Get(), auto.Get() }.Distinct().Count());
            var yAuto = new YAutoRecyclePool<List<int>>(0);
            a = yAuto.Get();
            yAuto.Recycle(a);
            Assert.True(yAuto.AllRecycled);
            Assert.Same(a, yAuto.Get());
            yAuto.Get();
            yAuto.RecycleAll();
            yAuto.Recycle(a);
            Assert.Equal(3, new[] { yAuto.Get(), yAuto.Get(), yAuto.Get() }.Distinct().Count());

            var prefab = Example.Build.Prefab("Crate", typeof(BoxCollider));
            var crates = new GGameObjectPool<Crate>(prefab, 1);
            var crate = crates.Get();
            // Get activates the pooled instance. A second Get while the first is out builds a new
            // one from the prefab.
            Assert.True(crate.Element.activeSelf);
            Assert.NotNull(crate.Element.GetComponent<BoxCollider>());
            var extra = crates.Get();
            Assert.NotSame(crate.Element, extra.Element);
            crates.Recycle(crate);
            crates.Recycle(extra);
            Assert.True(crates.AllRecycled);
            Assert.False(crate.Element.activeSelf);
            // Recycling deactivates each element. With crate and then extra returned, the next Get
            // gives crate back.
            Assert.Same(crate, crates.Get());

            var image = Example.Build.Prefab("Oil", typeof(RectTransform), typeof(Image));
            var oils = new YGameObjectPool<OilDrop.OilCycle.Oil>(image, 1);
            var oil = oils.Get();
            // The Oil wrapper exposes the Image found on the pooled element as Img.
            Assert.NotNull(oil.Img);
            oils.Recycle(oil);
            Assert.False(oil.Element.activeSelf);
            Assert.Same(oil, oils.Get());
        }

        [Fact]
        public void TimerReflectionsAndMonoDictionary()
        {
            EngineLoop.Reset();
            var timer = new GTimer(1f);
            // With a target of 1: the first 0.6 gives 0.6, below the target. The second gives 1.2,
            // so true is returned and Lerp reads 1.
            Assert.False(timer.IncreaseToTarget(0.6f));
            Assert.True(timer.IncreaseToTarget(0.6f));
            Assert.Equal(1f, timer.Lerp);
            // Decreasing by 0.5 leaves 0.5. Decreasing by 0.6 more returns true with CurrentTime
            // at 0 rather than -0.1.
            Assert.False(timer.DecreaseToZero(0.5f));
            Assert.Equal(0.5f, timer.Lerp, 3);
            Assert.True(timer.DecreaseToZero(0.6f));
            Assert.Equal(0f, timer.CurrentTime);

            var common = new MissionManager.ActQuest();
            var differ = new List<string>();
            GReflections.SetPublicMembersInCommon(ref common, new[]
            {
                new MissionManager.ActQuest { prize = 30, counter = 4, completed = true, type = MissionManager.QuestType.CollectOil },
                new MissionManager.ActQuest { prize = 30, counter = 9, completed = true, type = MissionManager.QuestType.GetBarrelExplosion },
            }, ref differ);
            // prize and completed agree across both quests and are copied. counter and type
            // differ, so they keep their defaults (0 and None), and their names are collected in
            // differ in the order shown.
            Assert.Equal(30, common.prize);
            Assert.True(common.completed);
            Assert.Equal(0, common.counter);
            Assert.Equal(MissionManager.QuestType.None, common.type);
            Assert.Equal(new[] { "type", "counter" }, differ);

            // Only subclasses of ModalScreen are returned, never ModalScreen itself.
            var modals = GReflections.GetInheritingClasses<ModalScreen>();
            Assert.Contains(typeof(ModalPause), modals);
            Assert.DoesNotContain(typeof(ModalScreen), modals);

            var gear = new GameObject("Gear").AddComponent<HeavyMetal>();
            gear.protectionFactor = 4;
            // The AddComponent overload that takes a component copies its public values onto a new
            // component on another object.
            var copy = new GameObject("Copy").AddComponent(gear);
            Assert.Equal(4, copy.protectionFactor);
            Assert.NotSame(gear.gameObject, copy.gameObject);
            // GiftSpawner declares a constant (its spawn time); the copy skips it and goes on.
            GameObject Idle(string name) { var go = new GameObject(name); go.SetActive(false); return go; }
            var spawner = Idle("Spawner").AddComponent<GiftSpawner>();
            spawner.FinalsGift = 8;
            Assert.Equal(8, Idle("SpawnerCopy").AddComponent(spawner).FinalsGift);

            var near = new GameObject("Near").AddComponent<Marker>();
            var far = new GameObject("Far").AddComponent<Marker>();
            far.transform.position = new Vector3(10, 0, 0);
            Assert.Same(far, Marker.TryGetElement(far.gameObject));
            // From (8,0,0), Far at 10 m is 2 m away and Near at the origin is 8 m away, so Far is
            // nearest.
            Assert.Same(far, Marker.GetNearest(new Vector3(8, 0, 0)));
            // Once Far is deactivated, it drops out of both lookups.
            far.gameObject.SetActive(false);
            Assert.Null(Marker.TryGetElement(far.gameObject));
            Assert.Same(near, Marker.GetNearest(new Vector3(8, 0, 0)));
        }

        [Fact]
        public void UtilsFormatsConvertsHashesParsesAndDelaysCalls()
        {
            EngineLoop.Reset();
            // The invariant culture fixes the group separator as a comma and the decimal mark as a
            // point.
            Utils.setCultureInfo(CultureInfo.InvariantCulture);
            // 90061 s is 1 d 1 h 1 min 1 s but prints as "1d 1h". 3605 s prints as "1h 5s",
            // skipping the zero minutes.
            Assert.Equal("1d 1h", Utils.formatTimeSeconds(90061));
            Assert.Equal("1h 5s", Utils.formatTimeSeconds(3605));
            // 125 s is 2 min 5 s, with the seconds padded to two digits.
            Assert.Equal("2:05", Utils.FormatMinutesAndSeconds(125));
            Assert.Equal("1,234,567", Utils.formatCurrency(1234567));
            // An integer prints with no decimals, while -3.5 prints with two.
            Assert.Equal("1,234.50", Utils.formatCurrency(1234.5, 2));
            Assert.Equal("-3.50", Utils.formatCurrency(-3.5));
            Assert.Equal("FF8800", Utils.ColorToHex(new Color32(255, 136, 0, 255)));
            // 0x33, 0x66 and 0xCC are 51, 102 and 204 out of 255, which gives 0.2, 0.4 and 0.8.
            Assert.Equal(new Color(0.2f, 0.4f, 0.8f), Utils.HexToColor("3366CC"));
            // The digest comes back as lowercase hex.
            Assert.Equal("900150983cd24fb0d6963f7d28e17f72", Utils.md5("abc"));
            // Encrypting 5 with key 7 and decrypting it with the same key gives back "5" as a
            // string.
            Assert.Equal("5", Utils.hexDecrypt(Utils.hexEncrypt(5, 7), 7));
            Assert.Equal(2.25f, Utils.GetFloat("2.25"));

            bool called = false;
            // The delayed call runs on a coroutine hosted by an EmptyBehaviour on a
            // "CoRoutineCaller" object. It has not run by 0.4 s and has run by 0.6 s.
            Utils.CallDelayCoroutine(() => called = true, 0.5f);
            Assert.NotNull(GameObject.Find("CoRoutineCaller").GetComponent<EmptyBehaviour>());
            EngineLoop.Run(0.4f);
            Assert.False(called);
            EngineLoop.Run(0.2f);
            Assert.True(called);
        }

        [Fact]
        public void UtilsDownloadsAnImageOnceAndThenLoadsItFromTheCache()
        {
            EngineLoop.Reset();
            var tex = new Texture2D(4, 3);
            byte[] png = tex.EncodeToPNG();
            // Binding a listener to port 0 makes the OS choose a free loopback port, which is read
            // and released before the HTTP server takes it.
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            var server = new HttpListener();
            server.Prefixes.Add("http://127.0.0.1:" + port + "/");
            server.Start();
            int requests = 0;
            // The server answers a single request and then stops serving, so any second download
            // would go unanswered.
            var serving = Task.Run(() =>
            {
                var ctx = server.GetContext();
                Interlocked.Increment(ref requests);
                ctx.Response.ContentType = "image/png";
                ctx.Response.OutputStream.Write(png, 0, png.Length);
                ctx.Response.Close();
            });
            string oldPath = Application.persistentDataPath;
            // persistentDataPath is pointed at a new temporary folder so the image cache starts
            // empty. The finally block restores the path.
            Application.persistentDataPath = Path.Combine(Path.GetTempPath(), "game-tests-" + System.Guid.NewGuid().ToString("N"));
            try
            {
                string url = "http://127.0.0.1:" + port + "/cars/buggy.png?v=2";
                var image = new GameObject("Image", typeof(RectTransform)).AddComponent<Image>();
                int loaded = 0;
                Utils.LoadImage(image, url, () => loaded++);
                // Frames are stepped with 10 ms pauses, up to 500 times, until the download
                // callback runs.
                for (int i = 0; i < 500 && loaded == 0; i++) { Thread.Sleep(10); EngineLoop.Frame(); }
                Assert.Equal(4, image.sprite.texture.width);
                Assert.True(serving.Wait(1000));

                var again = new GameObject("Again", typeof(RectTransform)).AddComponent<Image>();
                Utils.LoadImage(again, url, () => loaded++);
                // The second load completes within the call itself, with no frames stepped, by
                // reading the cached file. The server has still seen only one request.
                Assert.Equal(2, loaded);
                Assert.Equal(3, again.sprite.texture.height);
                Assert.Equal(1, requests);
            }
            finally
            {
                server.Stop();
                server.Close();
                Application.persistentDataPath = oldPath;
            }
        }

        [Fact]
        public void OilDropRoutinesDropOilIntoTheHud()
        {
            Boot.ToPreStart();
            InGameScreen.Instance.StartGame();
            Assert.Equal(GameManager.GameStatus.During, GameManager.gameStatus);
            var hud = OilDrop.Instance.inGameLayer.transform;
            // Counts the HUD's Image children whose names start with "OilDropImg".
            int Drops() => hud.GetComponentsInChildren<Image>().Count(i => i.name.StartsWith("OilDropImg"));

            OilDrop.Instance.OilDropAnimation();
            EngineLoop.Run(0.4f);
            // After 0.4 s between 2 and 9 drops are on screen. After 2 s more, all of them are
            // gone.
            Assert.InRange(Drops(), 2, 9);
            EngineLoop.Run(2f);
            Assert.Equal(0, Drops());
        }
    }
}
