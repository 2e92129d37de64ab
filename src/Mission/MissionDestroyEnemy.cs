using System.Collections.Generic;

/// <summary>
/// Counts one for every TargetEnemy the player destroys (EnemyCar.CarDestroyed).
/// </summary>
public class MissionDestroyEnemy : MissionTargetEnemy
{
    private readonly List<Mission.TargetStatus> statuses = new List<Mission.TargetStatus>();

    public override void Bind(Mission.TargetStatus status)
    {
        if (statuses.Count == 0)
        {
            EnemyCar.CarDestroyed += OnCarDestroyed;
        }

        statuses.Add(status);
    }

    public override void Unbind(Mission.TargetStatus status)
    {
        if (statuses.Remove(status) && statuses.Count == 0)
        {
            EnemyCar.CarDestroyed -= OnCarDestroyed;
        }
    }

    public override string GetText(Mission.MissionTarget target)
    {
        // "{0}" is replaced by the target amount and "{1}" by the enemy's name.
        return I2.Loc.ScriptLocalization.Get("Missions2/MissionDestroyEnemy").Replace("{0}", target.TargetAmount.ToString()).Replace("{1}", enemyToText[(int)TargetEnemy]);
    }

    private void OnCarDestroyed(EnemyManager.Enemy car)
    {
        if (car != TargetEnemy)
        {
            return;
        }

        // Walks a copy: a status whose mission completes unbinds itself during the call.
        foreach (Mission.TargetStatus status in statuses.ToArray())
        {
            status.IncreaseCounter();
        }
    }
}
