using UnityEngine;

/// <summary>
/// Gameplay hook of the Dalnorel level, held by the main scene so InGameScreen can call Restart at
/// the start of every run in any level. The level's run objects (set in the scene; none in levels
/// without them) are switched off and on again, so each restarts its behaviour from OnEnable for
/// the new run.
/// </summary>
public class DalnorelGameplay : MonoBehaviour
{
    public static DalnorelGameplay instance;

    public GameObject[] runObjects = new GameObject[0];

    protected void Awake()
    {
        instance = this;
    }

    public void Restart()
    {
        foreach (var obj in runObjects)
        {
            if (obj == null) continue;

            obj.SetActive(false);
            obj.SetActive(true);
        }
    }
}
