using UnityEngine;

/// <summary>
/// Base of the game's one-per-scene components. Subclasses set _instance in their Awake; until one
/// has, Instance looks the component up in the loaded scenes (null when there is none).
/// </summary>
public class Singleton<T> : MonoBehaviour where T : MonoBehaviour
{
    protected static T _instance;

    public static T Instance
    {
        get
        {
            if (_instance == null)
                _instance = FindObjectOfType<T>();
            return _instance;
        }
    }
}
