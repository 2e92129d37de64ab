using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Base of the binders that count from the player's car reports (CarScript.CarStatusUpdate) and
/// hits (CarScript.Hit). One binder serves every TargetStatus bound to it: the car events are
/// subscribed while at least one status is bound, and every count or fail goes to all of them.
/// </summary>
public abstract class MissionCarDataUpdate : MonoBehaviour, IMissionBinder
{
    private readonly List<Mission.TargetStatus> statuses = new List<Mission.TargetStatus>();

    /// <summary>
    /// Fails every bound status; the binders call it from OnHit.
    /// </summary>
    protected Action fail
    {
        get { return FailStatuses; }
    }

    public void Bind(Mission.TargetStatus status)
    {
        if (statuses.Count == 0)
        {
            CarScript.CarStatusUpdate += OnCarStatusUpdate;
            CarScript.Hit += OnHit;
        }

        statuses.Add(status);
    }

    public void Unbind(Mission.TargetStatus status)
    {
        if (statuses.Remove(status) && statuses.Count == 0)
        {
            CarScript.CarStatusUpdate -= OnCarStatusUpdate;
            CarScript.Hit -= OnHit;
        }
    }

    public abstract string GetText(Mission.MissionTarget target);

    protected abstract void OnCarStatusUpdate(CarScript.CarStatusUpdateData data);

    protected abstract void OnHit();

    protected void IncreaseStatusCounter(int amount)
    {
        // Walks a copy: a status whose mission completes unbinds itself during the call.
        foreach (Mission.TargetStatus status in statuses.ToArray())
        {
            status.IncreaseCounter(amount);
        }
    }

    private void FailStatuses()
    {
        foreach (Mission.TargetStatus status in statuses.ToArray())
        {
            status.Failed();
        }
    }
}
