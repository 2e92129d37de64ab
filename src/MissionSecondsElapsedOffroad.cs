/// <summary>
/// Adds each car status update's SecondsElapsed through IncreaseStatusCounter only while IsOffroad
/// is true, ignores hits, and fills the target amount into the localized text.
/// </summary>
public class MissionSecondsElapsedOffroad : MissionCarDataUpdate
{
	protected override void OnCarStatusUpdate(CarScript.CarStatusUpdateData data)
	{
		if (data.IsOffroad)
			IncreaseStatusCounter(data.SecondsElapsed);
	}

	protected override void OnHit()
	{
	}

	public override string GetText(Mission.MissionTarget target)
	{
		return I2.Loc.ScriptLocalization.Get("Missions2/MissionSecondsElapsedOffroad").Replace("{0}", target.TargetAmount.ToString());
	}
}
