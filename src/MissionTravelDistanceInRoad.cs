/*
 * Counts only distance travelled while the car is not offroad, ignores hits, and shows the target
 * amount in the localized mission text.
 */
#region

using System;

#endregion

public class MissionTravelDistanceInRoad : MissionCarDataUpdate
{
    #region Protected Methods
    protected override void OnCarStatusUpdate(CarScript.CarStatusUpdateData data)
    {
        // This is the exact opposite of the offroad mission's test on the same flag, so each
        // update counts for exactly one of the two.
        if (!data.IsOffroad)
            IncreaseStatusCounter(data.MetersTraveled);
    }

    protected override void OnHit()
    {
    }

    public override string GetText(Mission.MissionTarget target)
    {
        return
            I2.Loc.ScriptLocalization.Get("Missions2/MissionTravelDistanceInRoad").Replace("{0}",
                target.TargetAmount.ToString());
    }
    #endregion
}
