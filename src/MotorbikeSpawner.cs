using UnityEngine;

/// <summary>
/// Spawns motorbikes as a horde: EnemyManager hands over the walkable point it found, and the
/// bikes are taken from its pool side by side across that point, all facing the same way.
/// </summary>
public class MotorbikeSpawner : Singleton<MotorbikeSpawner>
{
    public int bikesPerOrde = 3;
    public float spacing = 4f;

    protected void Awake()
    {
        _instance = this;
    }

    public void SpawnOrde(Vector3 point, Quaternion rotation)
    {
        // Bikes are centred on point along the row's right direction, e.g. 3 bikes 4 apart stand
        // at -4, 0 and 4.
        Vector3 right = rotation * Vector3.right;
        float first = -(bikesPerOrde - 1) * spacing / 2f;

        for (int i = 0; i < bikesPerOrde; i++)
        {
            EnemyManager.Instance.InstantiateEnemy(EnemyManager.Enemy.Motorbike, point + right * (first + i * spacing), rotation);
        }
    }
}
