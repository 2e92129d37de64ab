/// <summary>
/// Abstract base for missions aimed at one TargetEnemy: subclasses implement binding and unbinding
/// against a target status and the mission text, and can read the shared thirteen-entry enemyToText
/// name table.
/// </summary>
public abstract class MissionTargetEnemy : IMissionBinder
{
	protected static readonly string[] enemyToText = new string[]
	{
		"Deathbuggy",
		"Firewall",
		"Bossfoot",
		"Gargantua",
		"Soundbarrier",
		"Peacebringer",
		"Death2buggy",
		"Leviathan",
		"Wagner",
		"Predatoil",
		"GiftCar",
		"CommonA",
		"CommonB"
	};

	public EnemyManager.Enemy TargetEnemy;

	public abstract void Bind(Mission.TargetStatus status);

	public abstract void Unbind(Mission.TargetStatus status);

	public abstract string GetText(Mission.MissionTarget target);
}
