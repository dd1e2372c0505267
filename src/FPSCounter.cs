using UnityEngine;

///<summary>
/// Frame Rate Counter
/// Calculates the frame rate four times per second and sends it to the UI label
/// Colors: Yellow == bad, Green == acceptable
///</summary>
public class FPSCounter : MonoSingleton<FPSCounter>
{
	private const float k_updateRate = 4f;                  // 4 updates per sec.
	private const float k_frameSampleSize = 30f;            // The number of frames to count over to calculate average
	private const float k_peakDeclineTime = 10f;            // The number of seconds it takes the peak time to blend down to current value

	private float m_frameCount;                             // Number of frames
	private float m_counts;                                 // Single input or callback counter.
	private float m_nextUpdateTime;                         // When the next update shall take place.
	private UILabel m_label;                                // The label we update
	private float m_totalFrameCount;                        // Number of frames since last sample
	private float m_sampleStartTime;                        // The time the current sample started
	private float m_secondsPerFrame;                        // Current sample's time per frame
	private float m_peakSecondsPerFrame;                    // Greatest value for seconds per frame
	private float m_peakSecondsPerFrameDisplay;             // The display value for peak seconds, decays to current value
	private float m_peakDeclineTimer;                       // Current time used to calculate display value

	public float FrameRate { get; set; }                    // Frame rate (frames per second)
	public float CountsPerSecond { get; set; }              // Callback/input/other counts per second

	protected override void Awake()
	{
		m_label = gameObject.GetComponent<UILabel>();

		// The counter starts hidden and ToggleActive shows it. The label is cached first, because
		// OnEnable and Update do not run until the object is active.
		gameObject.SetActive(false);
	}

	// Use this for initialization
	private void OnEnable()
	{
		// The first readout comes a quarter second after the counter is shown.
		m_nextUpdateTime = Time.time + (1f / k_updateRate);
		m_frameCount = 0f;
		m_counts = 0f;
		m_totalFrameCount = 0f;
		m_sampleStartTime = Time.time;

		FrameRate = 0;
		CountsPerSecond = 0;
	}

	// Update is called once per frame
	private void Update()
	{
		m_frameCount++;
		if (m_nextUpdateTime <= Time.time)
		{
			// Frames counted in one quarter-second window, scaled to per second: 15 frames in 0.25
			// s gives 60 fps.
			FrameRate = m_frameCount * k_updateRate;
			m_frameCount = 0;

			CountsPerSecond = m_counts * k_updateRate;
			m_counts = 0f;

			// Advances by a fixed step, not from Time.time, so after a long frame the next windows
			// fire on consecutive frames until the schedule catches up.
			m_nextUpdateTime += (1f / k_updateRate);
		}

		// Get current sample time per frame and calculate the max (peak) time per frame
		m_totalFrameCount++;
		// Every 30 frames the average frame time is taken over the elapsed time: 30 frames in 0.6
		// s gives 0.02 s (20 ms).
		if (m_totalFrameCount == k_frameSampleSize)
		{
			m_secondsPerFrame = (Time.time - m_sampleStartTime) / k_frameSampleSize;
			m_sampleStartTime = Time.time;
			m_totalFrameCount = 0;

			// A new worst sample restarts the decline, so the displayed peak starts from the new
			// maximum.
			if (m_peakSecondsPerFrame < m_secondsPerFrame)
			{
				m_peakSecondsPerFrame = m_secondsPerFrame;
				m_peakDeclineTimer = 0f;
			}
		}

		// Decline the peak value
		float linear = m_peakDeclineTimer / k_peakDeclineTime;
		// The display blends from peak to current over 10 s. After that the peak just follows the
		// current value until a higher sample arrives.
		if (linear < 1f)
		{
			m_peakSecondsPerFrameDisplay = Mathf.Lerp(m_peakSecondsPerFrame, m_secondsPerFrame, linear);
			m_peakDeclineTimer += Time.deltaTime;
		}
		else
		{
			m_peakSecondsPerFrame = m_secondsPerFrame;
			m_peakSecondsPerFrameDisplay = m_peakSecondsPerFrame;
		}

		UpdateDisplay();
	}

	/// <summary>
	/// Toggles the object active status.
	/// </summary>
	public void ToggleActive()
	{
		gameObject.SetActive(!gameObject.activeSelf);
	}

	/// <summary>
	/// Gets the frame rate string.
	/// </summary>
	/// <returns>The frame rate string.</returns>
	public string GetFrameRateString()
	{
		// Shown as fps / ms per frame / decaying peak ms.
		return string.Format("{0:F1} / {1:F1} / {2:F1}", FrameRate, m_secondsPerFrame * 1000f, m_peakSecondsPerFrameDisplay * 1000f);
	}

	/// <summary>
	/// Increments the counter for time or frame events
	/// </summary>
	public void IncrementCounter()
	{
		m_counts++;
	}

	/// <summary>
	/// Shows the frame rate string on the label
	/// </summary>
	private void UpdateDisplay() 
	{
		if (m_label != null)
		{
			// Green at 30 fps or above; the threshold is the sample-size constant, which is also
			// 30.
			if (FrameRate >= k_frameSampleSize)
				m_label.color = Color.green;
			else
				m_label.color = Color.yellow;

			m_label.text = GetFrameRateString();
		}
	}
}
