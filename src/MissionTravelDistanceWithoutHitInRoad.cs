/*
 * Counts distance only while the car is on the road and not hit, and fails the mission as soon as
 * a hit is reported.
 */
#region

using System;

#endregion

public class MissionTravelDistanceWithoutHitInRoad : MissionCarDataUpdate
{
    #region Protected Methods
    protected override void OnCarStatusUpdate(CarScript.CarStatusUpdateData data)
    {
        // Both conditions must hold; offroad or hit updates add nothing.
        if (!data.IsOffroad && !data.hasHit)
            IncreaseStatusCounter(data.MetersTraveled);
    }

    protected override void OnHit()
    {
        // Any hit fails the mission, even one that happens offroad.
        fail.Invoke();
    }

    public override string GetText(Mission.MissionTarget target)
    {
        return
            I2.Loc.ScriptLocalization.Get("Missions2/MissionTravelDistanceWithoutHitInRoad").Replace("{0}",
                target.TargetAmount.ToString());
    }
    #endregion
}
