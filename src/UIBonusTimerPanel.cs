/*
 * Drives a countdown display. While TimerIsRunning, Update lowers Timer by frame time down to 0,
 * fills a slider with the fraction left and writes the label. SetTimerActive must show the panel
 * before counting starts, because it records the current Timer as the total the fraction is
 * measured against and resets the warning state. The caller then sets TimerIsRunning. Hiding stops
 * the timer and fades out, and OnEndOfFadeOut deactivates the object when the fade ends.
 */
using UnityEngine;
using Pinball;

public class UIBonusTimerPanel : MonoBehaviour 
{
	private const float k_dangerTime = 10.0f;	
	private const float k_dangerScale = 1.0f;
	private const float k_midPoint = 0.5f;
	
	public	UILabel		m_timer;
	public  UISlider	m_timerCountDown;
	public	UISprite	m_timerFrame;
	public	Transform	m_clock;
	
	public	float		Timer { get; set; }
	public	bool		TimerIsRunning { get; set; }
	
	private bool		m_alreadyWarned;
	private float		m_totalTimer;
	private int			m_lastWarnedSecond;
	private Color		m_frameColor;
	
	public void Awake()
	{
		TimerIsRunning = false;
		// Kept so each showing can restore the frame's own colour after a danger warning has
		// tinted it.
		m_frameColor = m_timerFrame.color;
	}

	private void Update()
	{
		if( TimerIsRunning ) 
		{
			Timer = Mathf.Max( Timer - Time.deltaTime, 0.0f );
		}
		
		float timer = Timer;
		
		// This is the fraction of the total left. For example, 25 of 60 seconds is 0.42, which
		// shows yellow because only 0.5 or more is green. Below 10 seconds it turns red whatever
		// the fraction.
		float timerPercent = timer / m_totalTimer;
		bool inDanger = (timer < k_dangerTime);
		
		Color desiredColor;
		desiredColor = (timerPercent >= k_midPoint ) ? Color.green : Color.yellow;
		if( inDanger )
		{
			desiredColor = Color.red;
		}

		m_timerCountDown.sliderValue = timerPercent;
		m_timerCountDown.foreground.GetComponent<UISprite>().color = desiredColor;
		
		// Outside danger the label reads m:ss, so 65.7 gives 1:05. In danger only the seconds
		// show.
		int minutes = (int)(timer / 60);
		int seconds = ((int)timer) % 60;
		string prefix = (seconds < 10) ? "0" : string.Empty;
		
		if( inDanger )
		{
			m_timer.text = seconds.ToString();
			// m_lastWarnedSecond starts at 11 on each showing, so the warning sound plays once per
			// second as the seconds drop from 9 to 0.
			if( seconds < m_lastWarnedSecond )
			{
				m_lastWarnedSecond = seconds;
				MonoSingleton<UIHudController>.Instance.PlaySound( SoundDictionary.ClipType.UI_TIMER_WARNING );
			}
		}
		else
		{
			m_timer.text = minutes.ToString() + ":" + prefix + seconds.ToString();
		}
	
		// The frame is tinted once per showing, because only SetTimerActive clears
		// m_alreadyWarned.
		if( inDanger && !m_alreadyWarned )
		{
			m_clock.localScale *= k_dangerScale;
			m_timerFrame.color = desiredColor;
			m_alreadyWarned = true;
		}
	}
	
	public void SetTimerActive( bool isActive )
	{
		// A panel still fading out counts as hidden, so showing it again is not skipped.
		bool isShown = gameObject.activeSelf && gameObject.GetComponent<TweenAlpha>().callWhenFinished != "OnEndOfFadeOut";
		if( isActive != isShown )
		{
			if( !isActive )
			{
				TimerIsRunning = false;
				StartFade(false);
			}
			else
			{
				m_totalTimer = Timer;
				m_alreadyWarned = false;
				m_lastWarnedSecond = 11;
				TimerIsRunning = false;
				gameObject.SetActive( isActive );
				// After SetActive, so a first activation's Awake has kept the frame's own colour.
				m_timerFrame.color = m_frameColor;
				StartFade(true);
			}
		}
	}
	
	private void	StartFade( bool fadeIn )
	{
		TweenAlpha tween = gameObject.GetComponent<TweenAlpha>();
		tween.enabled = true;
		tween.callWhenFinished = (fadeIn) ? string.Empty : "OnEndOfFadeOut";
		tween.Play( fadeIn );
	}
	
	private void PlayTweener( UITweener tween, bool forwards )
	{
		if( tween != null )
		{
			tween.Reset();
			tween.Play( forwards );
		}
	}
	
	private void OnEndOfFadeOut()
	{
		gameObject.SetActive(false);
	}
}
