/*
 * Counts only distance travelled inside a toxic area, ignores hits, and shows the target amount in
 * the localized mission text.
 */
#region

using System;

#endregion

internal class MissionTravelDistanceInToxicZone : MissionCarDataUpdate
{
    #region Protected Methods
    protected override void OnCarStatusUpdate(CarScript.CarStatusUpdateData data)
    {
        // Distance reported outside the toxic area is dropped rather than stored for later.
        if (data.IsInToxicArea)
            IncreaseStatusCounter(data.MetersTraveled);
    }

    protected override void OnHit()
    {
    }

    public override string GetText(Mission.MissionTarget target)
    {
        return
            I2.Loc.ScriptLocalization.Get("Missions2/MissionTravelDistanceInToxicZone").Replace("{0}",
                target.TargetAmount.ToString());
    }
    #endregion
}
