/*
 * Declares an empty MonoBehaviour with no fields or behaviour.
 */
using UnityEngine;
using UnityEngine.Events;

public class HasBeenTouched : MonoBehaviour
{
}
