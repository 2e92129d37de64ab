/*
 * Shows a slide-in banner with a mission's text, prize and a completed or failed mark. While
 * enabled it listens to Mission.MissionStatus events, and MissionManager also calls it directly.
 * Each MissionModal call stops any running animation, resets panel positions and builds one
 * DOTween sequence. In that sequence the mask slides in, the container rises and the text scrolls,
 * then the mask slides out and the container and scroll return. Sequences ignore time scale, and
 * ModalPause.ResumeGame cuts them short.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using System;

public class MissionsModal : MonoBehaviour
{
    #region Variables

        [HideInInspector]
        private const int maskWidth = 717;
        [HideInInspector]
        private const int missionHeight = 45;
        [HideInInspector]
        private const float animDuration = 0.5f;                // Duration linked to animations on this panel

        public RectTransform maskTransform;
		public RectTransform containerTransform;
		
		public Text completedMissionText;
		public Text completedMissionPrizeText;
		public GameObject imgCompleted;
		public GameObject imgFailed;

    #endregion

    #region Animation variables
        [HideInInspector]
        private Ease easeType = Ease.OutCubic;              // Ease parameter of DoTween    

        [HideInInspector]
        private Ease scrollEase = Ease.Linear;              // Ease parameters of scroll animation

        private Sequence startSequence;                     // Animation Sequence
	
	    public ScrollRect ScrollRect;
	    
	    private const float messageTime = 2.5f;            // Seconds for visualize the next mission
        private const float scrollTime = 1f;               // Duration of scroll animation
    #endregion

    #region Init
		public static MissionsModal Instance {get; private set;}
        /// <summary>
        /// The most recently awakened instance becomes Instance.
        /// </summary>
        protected void Awake()
        {
            Instance = this;
            ModalPause.ResumeGame += StopSequence;
        }

        protected void OnEnable()
        {
            Mission.MissionStatus.MissionFailed += OnMissionFailed;
            Mission.MissionStatus.MissionCompleted += OnMissionCompleted;
        }

        /// <summary>
        /// Unsubscribing here keeps disabled panels from receiving mission events, and stopping the
        /// sequence leaves the panel reset for the next enable.
        /// </summary>
        protected void OnDisable()
        {
            Mission.MissionStatus.MissionFailed -= OnMissionFailed;
            Mission.MissionStatus.MissionCompleted -= OnMissionCompleted;
            StopSequence();
        }

        /// <summary>
        /// Kills the sequence and puts every element back at its hidden start position, so a new
        /// banner never starts mid-animation.
        /// </summary>
        private void StopSequence()
        {
            startSequence.Pause();
            startSequence.Kill();
            imgCompleted.SetActive(false);
            imgFailed.SetActive(false);
            maskTransform.anchoredPosition = new Vector2(-maskWidth, 0);
            containerTransform.anchoredPosition = new Vector2(0, 0);
        }

        private void OnMissionFailed(Mission.MissionStatus status)
        {
            MissionModal(status.Text, status.Mission.Prize, true);
        }

        private void OnMissionCompleted(Mission.MissionStatus status)
        {
            MissionModal(status.Text, status.Mission.Prize, false);
        }

	    /// <summary>
	    /// The 3-second delay matches the delay MissionManager passes to CheckForCompletionBonus.
	    /// </summary>
	    public static void AllMissionCompleted(int bonusPrize) {

		    Utils.CallDelayCoroutine( () => {
			    if (MissionsModal.Instance)
			    {
				    MissionsModal.Instance.MissionModal("Missions/New Missions".Localized(), bonusPrize, false);
			    }
			    SfxManager.Instance.PlaySFXAt(SfxManager.Type.SlotPresentExplosion, 1.0f, Vector3.zero);
		    }, 3.0f);
	    }

        /// <summary>
        /// Any banner already playing is cut off and replaced.
        /// </summary>
        public void MissionModal(string text, int prize, bool lost)
        {
            StopSequence();
            if (!lost)
            {
                imgCompleted.SetActive(true);
                imgFailed.SetActive(false);
            }
            else
            {
                imgCompleted.SetActive(false);
                imgFailed.SetActive(true);
            }
			
			completedMissionText.text = text.ToUpper();
			completedMissionPrizeText.text = prize.ToString();

            StartAnimation();
        }
	
    #endregion


    #region Animation methods

        /// <summary>
        /// Method called to start Animation
        /// </summary>
        public void StartAnimation()
        {
            // Passing true to SetUpdate makes the sequence run on unscaled time, so it plays while
            // the game is paused with timeScale at zero.
            startSequence = DOTween.Sequence().SetUpdate(UpdateType.Normal, true);

            ResetMissionPanel();

            AddShowPanel(startSequence);
            AddShowMission(startSequence);
            AddHidePanel(startSequence);
        }

        /// <summary>
        /// Method added to sequence to show the mission StartPanel
        /// </summary>
        /// <param name="sequence"></param>
        public void AddShowPanel(Sequence sequence)
        {
            float time = 0.0f;

            Vector2 vectorTo = Vector2.zero;

            // Slides the mask from -717 to 0 over 0–0.5 seconds.
            sequence.Insert(time, maskTransform.DOAnchorPos(vectorTo, animDuration).SetEase(easeType)).SetUpdate(UpdateType.Normal, true);
        }

        public void AddShowMission(Sequence sequence)
        {
            var time = animDuration;

            Vector2 vectorTo = new Vector2(0, missionHeight);
	
			// The container rises by missionHeight over 0.5–1.0 seconds, and the scroll then runs
			// over 1.0–2.0 seconds.
			sequence.Insert(time, containerTransform.DOAnchorPos(vectorTo, animDuration).SetEase(easeType)).SetUpdate(UpdateType.Normal, true);
			
            time += animDuration;

            sequence.Insert(time, ScrollRect.DOHorizontalNormalizedPos(1f, scrollTime).SetEase(scrollEase)).SetUpdate(UpdateType.Normal, true);
        }

        /// <summary>
        /// Method added to sequence to show the mission EndPanel
        /// </summary>
        /// <param name="sequence"></param>
        public void AddHidePanel(Sequence sequence)
        {
            // Starts at 0.5 + 2.5 = 3.0 seconds; the mask leaves over 3.0–3.5 and the scroll
            // returns over 3.5–4.5, so the whole sequence lasts 4.5 seconds.
            var time = animDuration + messageTime;
			
			Vector2 vectorTo = new Vector2(-maskWidth * 1.5f, 0);

            sequence.Insert(time, maskTransform.DOAnchorPos(vectorTo, animDuration).SetEase(easeType)).SetUpdate(UpdateType.Normal, true);
			
			time += animDuration;
			
			vectorTo = new Vector2(0f, missionHeight);
			
			// Targets the same raised position AddShowMission already reached, so the container
			// does not visibly move here.
			sequence.Insert(time, containerTransform.DOAnchorPos(vectorTo, animDuration)).SetUpdate(UpdateType.Normal, true);
			
			sequence.Insert(time, ScrollRect.DOHorizontalNormalizedPos(0f, scrollTime)).SetUpdate(UpdateType.Normal, true);
        }

        /// <summary>
        /// Turns the modal's object off
        /// </summary>
        public void DeactivateObject()
        {
            gameObject.SetActive(false);
        }

		/// <summary>
		/// Method to reset the panel values
		/// </summary>
		public void ResetMissionPanel()
		{
            // Resets the same positions StopSequence does and also rewinds the scroll to its
            // start.
            maskTransform.anchoredPosition = new Vector2(-maskWidth, 0);
            ScrollRect.horizontalNormalizedPosition = 0f;
            containerTransform.anchoredPosition = new Vector2(0, 0);
		}

        #endregion
}
