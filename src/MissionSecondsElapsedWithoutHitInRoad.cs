/// <summary>
/// Adds SecondsElapsed only from updates that are neither offroad nor flagged hasHit, and any OnHit
/// call fails the mission, so time must accumulate on road without hits.
/// </summary>
internal class MissionSecondsElapsedWithoutHitInRoad : MissionCarDataUpdate
{
	protected override void OnCarStatusUpdate(CarScript.CarStatusUpdateData data)
	{
		if (!data.IsOffroad && !data.hasHit)
		{
			IncreaseStatusCounter(data.SecondsElapsed);
		}
	}

	protected override void OnHit()
	{
		fail();
	}

	public override string GetText(Mission.MissionTarget target)
	{
		return I2.Loc.ScriptLocalization.Get("Missions2/MissionSecondsElapsedWithoutHitInRoad").Replace("{0}", target.TargetAmount.ToString());
	}
}
