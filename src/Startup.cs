/// <summary>
/// Teardown paired with Globals' start-up (Globals.GameAwake).
/// </summary>
public static class Startup
{
	/// <summary>
	/// Called from Globals.OnDestroy. Globals lives in each scene, so this runs at every scene
	/// change. The ApplicationManager that GameAwake creates must outlive it: it carries
	/// PreviousSceneName and ChapterID into the next scene (UIMenuChapterSelection sets them just
	/// before loading a level; GameController.Awake and UIMenuInit read them). So nothing is torn
	/// down here; the singleton lives for the process.
	/// </summary>
	public static void OnDestroy()
	{
	}
}
