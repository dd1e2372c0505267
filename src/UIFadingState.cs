/// <summary>
/// States of UIFadingController: the four display states, Pause, and Count for "no state".
/// </summary>
public enum UIFadingState
{
	Idle,
	FadeIn,
	Showing,
	FadeOut,
	Pause,
	Count
}
