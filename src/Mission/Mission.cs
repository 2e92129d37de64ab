/*
 * Holds serializable mission data, a prize plus a list of targets, and a per-target status whose
 * counter advances only while GameManager.gameStatus is During, notifying listeners through
 * Updated and Fail.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using UnityEngine.Analytics;

namespace Mission
{
    [Serializable]
    public class MissionTarget
    {
        [SerializeField]
        public int BinderIndex;
        [SerializeField]
        public int TargetAmount;
    }

    [Serializable]
    public class Mission
    {
        public int Prize = 2;
        [SerializeField] public List<MissionTarget> Targets = new List<MissionTarget>();
        public bool forArena = false;

        /// <summary>
        /// A new Mission starts with one default target, so Targets is never empty right after
        /// construction.
        /// </summary>
        public Mission()
        {
            Targets.Add(new MissionTarget());
        }
    }

    public class TargetStatus
    {
        public int Counter = 0;
        public Action Updated;
        public Action Fail;

        public void IncreaseCounter(int amount)
        {
            // Increments made in any other game state are dropped and fire no Updated.
            if (GameManager.gameStatus != GameManager.GameStatus.During)
            {
                return;
            }
            else
            {
                Counter += amount;
                if (Updated != null) Updated.Invoke();
            }
        }

        public void IncreaseCounter()
        {
            if (GameManager.gameStatus != GameManager.GameStatus.During)
            {
                return;
            }
            else
            {
                Counter++;
                if (Updated != null) Updated.Invoke();
            }
        }

        public void Failed()
        {
            if (Fail != null) Fail.Invoke();
        }
    }
}
