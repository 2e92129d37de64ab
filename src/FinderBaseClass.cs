using UnityEngine;

/// <summary>
/// Base of GameScreen. The screens use nothing from it beyond MonoBehaviour.
/// </summary>
public abstract class FinderBaseClass : MonoBehaviour
{
}
