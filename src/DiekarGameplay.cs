using UnityEngine;

/// <summary>
/// Gameplay hook of the Diekar level, held by the main scene so it is there in every level. Diekar
/// is built of tiles that are shown only around the player: its UndestructableSensor, a level
/// object, reveals the tiles whose TileCollider it enters, so this hook keeps the sensor on the
/// player's car, and a spotlight over the car lights the way. Outside Diekar the spotlight is
/// removed.
/// </summary>
public class DiekarGameplay : MonoBehaviour
{
    public static DiekarGameplay instance;

    public Light spotlight;
    public Vector3 spotlightOffset = new Vector3(0f, 15f, 0f);

    Transform target;

    protected void Awake()
    {
        instance = this;
    }

    /// <summary>
    /// Follows the car given by GameManager (a new one after every ItemsSetup) when Diekar is the
    /// level; otherwise the spotlight is removed.
    /// </summary>
    public void Setup()
    {
        if (GameManager.LoadedGameScene != GameManager.GameScene.Diekar)
        {
            RemoveSpotlight();
            return;
        }

        target = GameManager.Instance.activeCar != null ? GameManager.Instance.activeCar.transform : null;

        if (spotlight != null)
        {
            spotlight.enabled = true;
        }
    }

    /// <summary>
    /// Called after every level load; keeps the spotlight only when Diekar is the level.
    /// </summary>
    public void RemoveSpotlight()
    {
        if (GameManager.LoadedGameScene == GameManager.GameScene.Diekar) return;

        target = null;

        if (spotlight != null)
        {
            spotlight.enabled = false;
        }
    }

    protected void LateUpdate()
    {
        if (target == null || GameManager.LoadedGameScene != GameManager.GameScene.Diekar) return;

        if (spotlight != null)
        {
            spotlight.transform.position = target.position + spotlightOffset;
        }

        // The sensor belongs to the level, so it is looked up until the level has loaded.
        var sensor = Singleton<UndestructableSensor>.Instance;
        if (sensor != null)
        {
            sensor.transform.position = target.position;
        }
    }
}
