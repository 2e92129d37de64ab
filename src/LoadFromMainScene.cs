/*
 * A public static flag that persists across scene loads while the app runs.
 */
using UnityEngine;

public class LoadFromMainScene : MonoBehaviour {

    public static bool LoadedFromMain;
}
