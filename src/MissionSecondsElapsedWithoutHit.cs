/// <summary>
/// Adds each update's SecondsElapsed through IncreaseStatusCounter only when that update has hasHit
/// false, while any OnHit call fails the mission; the text shows the target amount.
/// </summary>
public class MissionSecondsElapsedWithoutHit : MissionCarDataUpdate
{
	protected override void OnCarStatusUpdate(CarScript.CarStatusUpdateData data)
	{
		if (!data.hasHit)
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
		return I2.Loc.ScriptLocalization.Get("Missions2/MissionSecondsElapsedWithoutHit").Replace("{0}", target.TargetAmount.ToString());
	}
}
