/*
 * Counts distance only while the car is offroad and not hit, and fails the mission as soon as a
 * hit is reported.
 */
#region

using System;

#endregion

public class MissionTravelDistanceWithoutHitOffroad : MissionCarDataUpdate
{
    #region Protected Methods
    protected override void OnCarStatusUpdate(CarScript.CarStatusUpdateData data)
    {
        // Both conditions must hold; road or hit updates add nothing.
        if (data.IsOffroad && !data.hasHit)
            IncreaseStatusCounter(data.MetersTraveled);
    }

    protected override void OnHit()
    {
        // Any hit fails the mission, even one on the road.
        fail.Invoke();
    }

    public override string GetText(Mission.MissionTarget target)
    {
        return
            I2.Loc.ScriptLocalization.Get("Missions2/MissionTravelDistanceWithoutHitOffroad").Replace("{0}",
                target.TargetAmount.ToString());
    }
    #endregion
}
