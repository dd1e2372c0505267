/*
 * Counts the final score up on screen before letting the player continue. OnEnter builds a state
 * machine, stepped each Update with real elapsed time. It waits a second on zero, then alternates
 * between checking against GameController's score and counting toward it. The buttons stay
 * disabled until the shown score matches. OnExit drops the machine, which stops Update.
 */
using UnityEngine;
using Pinball;
using global::Utility;

public class UIDialogTokenAwarder : UIDialogPause
{
	private const float k_delayBetweenLines = 1.0f;
	private const float k_minimumScoreRunRate = 300.0f;
	private const float k_maximumScoreRunRate = 5000.0f;
	private const float k_runRateAcceleration = 500.0f;
	
	public UILabel m_scoreLabel;
	
	private SimpleStateMachine m_stateMachine; 
	private float m_lastTime;
	private int m_displayScore;
	private float m_scoreRunRate;
	
	public override void OnEnter( EventArguments args)
	{
		base.OnEnter(args);
		
		m_stateMachine = new SimpleStateMachine(null);
		m_stateMachine.SetState(UpdateShowScore);
		m_lastTime = Time.realtimeSinceStartup;
		m_scoreLabel.text = string.Empty;
		SetButtonState(false);
	}

	public override void OnExit(EventArguments args)
	{
		base.OnExit(args);
		m_stateMachine = null;
	}
	
	private void Update()
	{
		if( m_stateMachine != null )
		{
			m_stateMachine.Update( Time.realtimeSinceStartup - m_lastTime );
			m_lastTime = Time.realtimeSinceStartup;
		}
	}
	
	private int DisplayScore 
	{
		get { return m_displayScore; }
		set
		{
			m_displayScore = value;
			// For example, 1234567 shows as 1,234,567 and 0 shows as 0.
			m_scoreLabel.text = m_displayScore.ToString("#,###,##0");
		}
	}
	
	private void UpdateShowScore( float stateTime )
	{
		if( stateTime == 0.0f )
		{
			DisplayScore = 0;
			m_scoreRunRate = k_minimumScoreRunRate;
		}
		else if( stateTime >= k_delayBetweenLines )
		{
			m_stateMachine.SetState(UpdateShowTokenAward);
		}
	}
	
	private void UpdateShowTokenAward( float stateTime )
	{
		if( DisplayScore < MonoSingleton<GameController>.Instance.Score )
		{
			m_stateMachine.SetState( UpdateShowNextToken );
		}	
		else
		{
			m_stateMachine.SetState(null);
			SetButtonState(true);
		}
	}
	
	private void UpdateShowNextToken( float stateTime )
	{
		// Adds rate times frame time, rounded to the nearest whole number and capped at the score.
		// At 300 per second and 0.02 s it adds 6, and the rate rises to 310. The rate grows by 500
		// per second up to 5000.
		DisplayScore = Mathf.Min( DisplayScore + (int)(m_scoreRunRate * m_stateMachine.DeltaTime + 0.5f),
                                  MonoSingleton<GameController>.Instance.Score);
		m_scoreRunRate = Mathf.Min( m_scoreRunRate + k_runRateAcceleration *  m_stateMachine.DeltaTime,
                                    k_maximumScoreRunRate );
		MonoSingleton<UIHudController>.Instance.PlaySoundLowPriority( SoundDictionary.ClipType.UI_SCORE_ADD );
		
		// Going back to UpdateShowTokenAward rechecks the score, so a score that grew meanwhile
		// resumes counting.
		if( DisplayScore == MonoSingleton<GameController>.Instance.Score )
		{
			m_stateMachine.SetState(UpdateShowTokenAward);
		}
	}
}
