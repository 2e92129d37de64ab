/*
 * Counts only distance travelled while the car is airborne, ignores hits, and shows the target
 * amount in the localized mission text.
 */
#region

using System;

#endregion

public class MissionTravelDistanceInAir : MissionCarDataUpdate
{
    #region Protected Methods
    protected override void OnCarStatusUpdate(CarScript.CarStatusUpdateData data)
    {
        // Updates on the ground add nothing; the airborne flag is checked for each update
        // separately.
        if (data.IsInAir)
            IncreaseStatusCounter(data.MetersTraveled);
    }

    protected override void OnHit()
    {
    }

    public override string GetText(Mission.MissionTarget target)
    {
        return
            I2.Loc.ScriptLocalization.Get("Missions2/MissionTravelDistanceInAir").Replace("{0}",
                target.TargetAmount.ToString());
    }
    #endregion
}
