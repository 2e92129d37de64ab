/*
 * Counts every meter reported in each car status update toward the mission, with no condition,
 * ignores hits, and builds the mission text from the target amount.
 */
#region

using System;

#endregion

public class MissionTravelDistance : MissionCarDataUpdate
{
    #region Protected Methods
    protected override void OnCarStatusUpdate(CarScript.CarStatusUpdateData data)
    {
        IncreaseStatusCounter(data.MetersTraveled);
    }

    protected override void OnHit()
    {
    }

    public override string GetText(Mission.MissionTarget target)
    {
        // Swaps the literal {0} token for the target amount.
        return
            I2.Loc.ScriptLocalization.Get("Missions2/MissionTravelDistance").Replace("{0}",
                target.TargetAmount.ToString());
    }
    #endregion
}
