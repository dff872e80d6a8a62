/*
 * On every GUI pass, draws three translucent red labels in a 240x160 area near the top-left
 * corner. They show the FPS from the last frame's time, the average FPS since startup, and the
 * target frame rate.
 */
using UnityEngine;

public class FPSDebug : MonoBehaviour
{
	private GUIStyle normal;

	private void OnGUI()
	{
		if (normal == null)
		{
			normal = new()
			{
				normal = new()
				{
					textColor = new(1f, 0.2f, 0.2f, 0.3f)
				},
				fontSize = 11
			};
		}

		GUILayout.BeginArea(new(10f, 10f, 240f, 160f));

		var FPS = 1f / Time.deltaTime;
		GUILayout.Label(FPS.ToString("F") + " FPS", normal);

		FPS = Time.frameCount / Time.time;
		GUILayout.Label(FPS.ToString("F") + " FPS", normal);

		GUILayout.Label(string.Format("SET: {0}", Application.targetFrameRate), normal);

		GUILayout.EndArea();
	}

}
