/*
 * Counts distance only while the car is inside a toxic area and not hit, and fails the mission
 * when a hit is reported.
 */
#region

using System;

#endregion

public class MissionTravelDistanceWithoutHitInToxicZone : MissionCarDataUpdate
{
    #region Protected Methods
    protected override void OnCarStatusUpdate(CarScript.CarStatusUpdateData data)
    {
        // Both conditions must hold; updates outside the toxic area or marked with a hit add
        // nothing.
        if (data.IsInToxicArea && !data.hasHit)
            IncreaseStatusCounter(data.MetersTraveled);
    }

    protected override void OnHit()
    {
        // Any hit fails the mission, even outside the toxic zone.
        fail.Invoke();
    }

    public override string GetText(Mission.MissionTarget target)
    {
        return
            I2.Loc.ScriptLocalization.Get("Missions2/MissionTravelDistanceWithoutHitInToxicZone").Replace("{0}",
                target.TargetAmount.ToString());
    }
    #endregion
}
