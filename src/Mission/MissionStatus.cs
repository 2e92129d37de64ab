using System;
using System.Collections.Generic;

namespace Mission
{
    /// <summary>
    /// One live mission: a TargetStatus per target of the Mission, each counted by the binder its
    /// BinderIndex picks. Completes once every counter has reached its TargetAmount.
    /// </summary>
    public class MissionStatus
    {
        public static event Action<MissionStatus> MissionCompleted;
        public static event Action<MissionStatus> MissionFailed;

        public Mission Mission { get; private set; }
        public bool Completed { get; private set; }

        /// <summary>
        /// The targets' texts, joined; read in the current language each time.
        /// </summary>
        public string Text
        {
            get
            {
                string[] texts = new string[binders.Count];
                for (int i = 0; i < binders.Count; i++)
                {
                    texts[i] = binders[i].GetText(Mission.Targets[i]);
                }
                return string.Join(", ", texts);
            }
        }

        private readonly List<IMissionBinder> binders = new List<IMissionBinder>();
        private readonly List<TargetStatus> targetStatuses = new List<TargetStatus>();
        private bool bound = false;

        /// <summary>
        /// Counters start at 0; a mission saved as completed is built with completed set and is
        /// never bound.
        /// </summary>
        public MissionStatus(Mission mission, IList<IMissionBinder> binderList, bool completed)
        {
            Mission = mission;
            Completed = completed;

            foreach (MissionTarget target in mission.Targets)
            {
                binders.Add(binderList[target.BinderIndex]);

                TargetStatus status = new TargetStatus();
                status.Updated = CheckCompleted;
                status.Fail = Fail;
                targetStatuses.Add(status);
            }
        }

        public void Bind()
        {
            if (bound || Completed)
            {
                return;
            }

            bound = true;
            for (int i = 0; i < binders.Count; i++)
            {
                binders[i].Bind(targetStatuses[i]);
            }
        }

        public void Unbind()
        {
            if (!bound)
            {
                return;
            }

            bound = false;
            for (int i = 0; i < binders.Count; i++)
            {
                binders[i].Unbind(targetStatuses[i]);
            }
        }

        private void CheckCompleted()
        {
            // Counters of an unbound mission no longer move it (a late call in the same event).
            if (!bound)
            {
                return;
            }

            for (int i = 0; i < targetStatuses.Count; i++)
            {
                if (targetStatuses[i].Counter < Mission.Targets[i].TargetAmount)
                {
                    return;
                }
            }

            Unbind();
            Completed = true;
            GameManager.Instance.playerCash += Mission.Prize;

            if (MissionCompleted != null)
            {
                MissionCompleted(this);
            }
        }

        /// <summary>
        /// A failed mission stops counting for the rest of the run; it stays open.
        /// </summary>
        private void Fail()
        {
            if (!bound)
            {
                return;
            }

            Unbind();

            if (MissionFailed != null)
            {
                MissionFailed(this);
            }
        }
    }
}
