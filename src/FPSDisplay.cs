/*
 * Draws a smoothed frame time and frame rate, followed by the static DebugText, in the top-left
 * corner using immediate-mode GUI.
 */
using UnityEngine;

public class FPSDisplay : MonoBehaviour
{
	public float Size = 0.04f;
	private float deltaTime = 0.0f;
	
	void Update()
	{
		// Each frame moves the average 10 percent toward the latest frame time: an average of 0.02
		// with a 0.03 frame becomes 0.021.
		deltaTime += (Time.deltaTime - deltaTime) * 0.1f;
	}

	public static string DebugText;

	void OnGUI()
	{
		int w = Screen.width, h = Screen.height;
		GUIStyle style = new GUIStyle();
		Rect rect = new Rect(0, 0, w, h * 2 / 100);
		style.alignment = TextAnchor.UpperLeft;
		// The font size is a fraction of the screen height: 1080 times 0.04 gives 43.
		style.fontSize = (int) (h * Size);
		style.normal.textColor = new Color(1.0f, 1.0f, 1.0f, 1.0f);
		float msec = deltaTime * 1000.0f;
		float fps = 1.0f / deltaTime;
		string text = string.Format("{0:0.0} ms ({1:0.} fps)", msec, fps);
		GUI.Label(rect, text + "\n" + DebugText, style);
	}
}
