/// <summary>
/// Adds each car status update's SecondsElapsed through IncreaseStatusCounter only while
/// IsInToxicArea is true, ignores hits, and fills the target amount into the localized text.
/// </summary>
public class MissionSecondsElapsedInToxicZone : MissionCarDataUpdate
{
	protected override void OnCarStatusUpdate(CarScript.CarStatusUpdateData data)
	{
		if (data.IsInToxicArea)
			IncreaseStatusCounter(data.SecondsElapsed);
	}

	protected override void OnHit()
	{
	}

	public override string GetText(Mission.MissionTarget target)
	{
		return I2.Loc.ScriptLocalization.Get("Missions2/MissionSecondsElapsedInToxicZone").Replace("{0}", target.TargetAmount.ToString());
	}
}
