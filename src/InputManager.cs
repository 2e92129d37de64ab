/*
 * Declares an empty MonoBehaviour component with no members or logic.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class InputManager : MonoBehaviour
{
}
