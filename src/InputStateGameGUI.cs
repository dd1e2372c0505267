using UnityEngine;

public class InputStateGameGUI : MonoBehaviour {

	int m_rowSpacing = 25;

	void OnGUI() {

		// Shown only in debug builds or the editor, and never while forbidGUI is set.
		if (!Debug.isDebugBuild && !Application.isEditor || MonoSingleton<Globals>.Instance.forbidGUI)
		{
			return;
		}

		OnScreenNavigation();
	}

	void OnScreenNavigation()
	{
		// Placed 130 px above the bottom edge; later rows go 25 px lower each.
		Rect quitButtonRect = new Rect(40, Screen.height - 130, 200, 20);
		// See if we can return to menu, if not, restart
		if (GUI.Button (quitButtonRect, "Restart") && !MonoSingleton<Pinball.GameController>.Instance.ReturnToMainMenu()) {
            // Reloads only when ReturnToMainMenu returns false.
            Application.LoadLevel(Application.loadedLevel);
		}
		quitButtonRect.y += m_rowSpacing;

		if (GUI.Button (quitButtonRect, "End Tier")) {
			MonoSingleton<Pinball.GameController>.Instance.ForceEndOfTier ();
		}
		quitButtonRect.y += m_rowSpacing;

		GUI.Label(quitButtonRect, "Level Name: " + Application.loadedLevelName);
		quitButtonRect.y += m_rowSpacing;
	}

	Rect AdjustRectToScreenSize(Rect rect) {
		//Modified this so that negative numbers measure from the opposite end instead of screen center.  Allows for setup at any resolution.
		if (rect.x < 0)
			rect.x += Screen.width;
		if (rect.y < 0)
			rect.y += Screen.height;
		return rect;
	}
	
}
