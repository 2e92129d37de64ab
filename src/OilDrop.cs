/*
 * Plays a burst of oil-drop images that jump from the in-game layer to a target position.
 * OilDropAnimation starts an OilGenerator routine, which spawns several OilCycle routines a tenth
 * of a second apart; each cycle takes a pooled image, tweens it, and returns it to the pool. Both
 * routine types advance only from PUpdate, which runs while this component is enabled and
 * registered with DefaultPUpdate. The cycles read their prefab, parent layer and target through
 * the static Instance.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class OilDrop : MonoBehaviour, IPUpdate
{
    public static Transform OilPoolParent;

    public GameObject oilDropImg;
    public GameObject inGameLayer;
    public Transform oilDropFinalPos;

    private GameObject requestedOil;

    private bool oilExist;

    private Color defColor = new Color(1, 1, 1, 1);
    public static OilDrop Instance {
        get;
        private set;
    }
    protected void Awake()
    {
        // The last OilDrop to wake becomes Instance; the pool parent is static, so it is created
        // only once and shared.
        Instance = this;
        if (OilPoolParent == null)
        {
            OilPoolParent = new GameObject("OilPool").transform;
        }
    }


    protected void OnEnable()
    {
        DefaultPUpdate.AddConstantPUpdate(this);
    }
    protected void OnDisable()
    {
        DefaultPUpdate.RemoveConstantPUpdate(this);
    }
    public void OilDropAnimation()
    {
        CustomRoutine<OilGenerator>.Start();
    }

    /// <summary>
    /// Routines advance only while this is being called, so disabling the component freezes any
    /// drops in flight.
    /// </summary>
    public void PUpdate()
    {
        CustomRoutine<OilGenerator>.UpdateRoutines();
        CustomRoutine<OilCycle>.UpdateRoutines();
    }



    public class OilGenerator : CustomRoutine<OilGenerator>
    {
        protected float timer;
        protected int iters;

        /// <summary>
        /// A timer of 0 makes the first drop spawn on the first update; Random.Range with int
        /// arguments gives 5 to 9 drops.
        /// </summary>
        public override void Initialize()
        {
            timer = 0;
            iters = UnityEngine.Random.Range(5, 10);
        }
        public override void UpdateRoutine()
        {
            timer -= Time.deltaTime;
            if (timer <= 0)
            {
                // Each expiry spawns one cycle and sets a 0.1 s gap, and the generator stops
                // itself after its last spawn. Example: with iters 5, drops spawn at 0, 0.1, 0.2,
                // 0.3 and 0.4 s.
                iters--;
                CustomRoutine<OilCycle>.Start();
                timer = 0.1f;
                if (iters <= 0)
                {
                    CustomRoutine<OilGenerator>.Stop(this);
                }
            }
        }
    }

    public class OilCycle : CustomRoutine<OilCycle>
    {
        private static YGameObjectPool<Oil> oilPool;

        private float timer;
        private int status;
        private Oil drop;

        protected Vector3 lp;

        public override void Initialize()
        {
            // The same random duration is used for the jump, the fade and the wait before
            // recycling.
            timer = UnityEngine.Random.Range(0.5f, 1f);
            status = 0;
            drop = null;
            // The pool is static and is built on first use from the current Instance's prefab.
            if (oilPool == null)
            {
                oilPool = new YGameObjectPool<Oil>(OilDrop.Instance.oilDropImg, 10);
            }
        }
        public override void UpdateRoutine()
        {
            switch (status)
            {
                // A drop stays pending until the game is in progress.
                case 0:
                    if (GameManager.gameStatus == GameManager.GameStatus.During)
                    {
                        status = 1;
                    }
                    break;
                case 1:
                    {
                        drop = oilPool.Get();
                        drop.Element.SetActive(true);
                        OilDrop inst = OilDrop.Instance;
                        drop.Rect.SetParent(inst.inGameLayer.transform, false);
                        drop.Rect.anchoredPosition = Vector2.zero;
                        drop.Rect.localScale = Vector3.one;

                        drop.Rect.DOJump(
                            inst.oilDropFinalPos.position,
                            1,
                            1,
                            timer,
                            false)
                            .SetEase(Ease.OutCubic);
                        // Resets alpha before the From fade so that a recycled image tweens from
                        // 0.5 up to full opacity rather than toward a leftover faded value.
                        drop.Img.color = inst.defColor;
                        drop.Img
                            .DOFade(
                            0.5f,
                            timer)
                            .SetEase(Ease.OutCubic)
                            .From();
                        status = 2;
                    }
                    break;
                case 2:
                    {
                        // The drop is recycled when the shared timer runs out, at which point its
                        // jump and fade have also finished.
                        timer -= Time.deltaTime;
                        if (timer <= 0)
                        {
                            oilPool.Recycle(drop);
                            CustomRoutine<OilCycle>.Stop(this);
                        }
                        break;
                    }
            }


        }

        public class Oil : YGameObjectContainer<Oil>
        {
            public RectTransform Rect;
            public Image Img;

            /// <summary>
            /// Caches the RectTransform and Image of the pooled object once, so each cycle can use
            /// them without looking them up again.
            /// </summary>
            public override void Set(GameObject go)
            {
                base.Set(go);
                Rect = go.GetComponent<RectTransform>();
                Img = go.GetComponent<Image>();
            }

        }
    }

}
