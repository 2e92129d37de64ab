using UnityEngine;

/// <summary>
/// A component with no behaviour of its own; Utils.getCaller puts one on a persistent object to
/// run coroutines and delayed calls for code that is not a MonoBehaviour.
/// </summary>
public class EmptyBehaviour : MonoBehaviour
{
}
