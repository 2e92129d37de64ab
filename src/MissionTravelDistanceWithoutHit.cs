/*
 * Counts distance from updates that carry no hit flag, and fails the mission as soon as a hit is
 * reported.
 */
#region

using System;

#endregion

public class MissionTravelDistanceWithoutHit : MissionCarDataUpdate
{
    #region Protected Methods
    protected override void OnCarStatusUpdate(CarScript.CarStatusUpdateData data)
    {
        // Updates marked with a hit add no distance.
        if (!data.hasHit)
            IncreaseStatusCounter(data.MetersTraveled);
    }

    protected override void OnHit()
    {
        // A hit fails the mission through the fail delegate instead of only skipping distance.
        fail.Invoke();
    }

    public override string GetText(Mission.MissionTarget target)
    {
        return
            I2.Loc.ScriptLocalization.Get("Missions2/MissionTravelDistanceWithoutHit").Replace("{0}",
                target.TargetAmount.ToString());
    }
    #endregion
}
