/*
 * Collects a duck bonus as flying nodes reach it, then pays it into the HUD's XP meter. As a
 * flying-node target it supplies its world position and accepts AddValue calls. Show resets the
 * value and fades in, and PayOff drains it and fades out after a delay. A state machine stepped by
 * scaled frame time runs these phases, and IsAnimating reports whether a state is still set.
 */
using UnityEngine;
using Pinball;
using Utility;

public class UIDuckBonusPanel : MonoBehaviour, IUIFlyingNodeTarget  
{
	private const float k_fadeOutDelay = 2.0f;
	private const float k_minimumScoreRunRate = 200.0f;
	private const float k_maximumScoreRunRate = 5000.0f;
	private const float k_runRateAcceleration = 500.0f;
	
	public   Transform	m_worldLoc;
	public	 UILabel	m_scoreLabel; 
	
	public   UIFlyingNode.Type	m_flyNodeType = UIFlyingNode.Type.BUBBLE;
	
	private	float		m_duckBonusScore;
	private float		m_scoreRunRate;
	private SimpleStateMachine	m_stateMachine;
	
	private void Awake()
	{
		UIPanel panel = gameObject.GetComponent<UIPanel>();
		panel.alpha = 0.0f;		
		DuckBonusScore = 0.0f;
		
		m_stateMachine = new SimpleStateMachine(null);
		m_stateMachine.SetState(null);
	}
	
	private void Update()
	{
		if( m_stateMachine != null )
		{
			m_stateMachine.Update( Time.deltaTime );

		}
	}
	
	public void Show()
	{
		if( m_stateMachine != null )
		{
			// The showing state never clears itself, so IsAnimating stays true from Show until the
			// fade-out state after PayOff clears it.
			m_stateMachine.SetState(UpdateShowing);
		}
	}
	
	public void PayOff()
	{
		if( m_stateMachine != null )
		{
			m_stateMachine.SetState(UpdatePayoff);
		}
		StartFade(false);
	}
	
	public bool IsAnimating()
	{
		return m_stateMachine.CurrentState != null;
	}
	
	public Vector3 GetWorldPosition()
	{
		return m_worldLoc.position;
	}
	
	public void AddValue( int deltaScore )
	{
		DuckBonusScore += deltaScore;
	}
	
	private void UpdateShowing( float stateTime )
	{
		if( stateTime == 0.0f )
		{
			DuckBonusScore = 0.0f;
			StartFade(true);
		}		
	}
	
	private void UpdatePayoff( float stateTime )
	{
		if( stateTime == 0.0f )
		{
			m_scoreRunRate = k_minimumScoreRunRate;
			// The whole bonus, truncated to an int, goes to the XP meter at once. The draining
			// below only counts the label down.
			MonoSingleton<UIHudController>.Instance.m_xpMeter.AddValue( (int)DuckBonusScore );
		} 
		else if( DuckBonusScore > 0.0f )
		{
			// At 200 per second and 0.05 s, 10 comes off and the rate rises to 225. The rate grows
			// by 500 per second up to 5000, and the last step takes only what remains.
			float amountToAdd = Mathf.Min( DuckBonusScore, m_scoreRunRate * m_stateMachine.DeltaTime );
			DuckBonusScore -= amountToAdd;
			m_scoreRunRate = Mathf.Min( m_scoreRunRate + k_runRateAcceleration *  m_stateMachine.DeltaTime,
			                            k_maximumScoreRunRate );
			MonoSingleton<UIHudController>.Instance.PlaySoundLowPriority( SoundDictionary.ClipType.UI_SCORE_ADD );
		}
		else
		{
			m_stateMachine.SetState(UpdateFadeOut);
		}
	}
	
	private void UpdateFadeOut( float stateTime )
	{
		TweenAlpha tween = gameObject.GetComponent<TweenAlpha>();
		// Timed from entering this state, not from the fade PayOff started, which carries its own
		// 2 second delay.
		if( stateTime > tween.duration )
		{
			m_stateMachine.SetState(null);
		}
	}
	
	private void	StartFade( bool fadeIn )
	{
		TweenAlpha tween = gameObject.GetComponent<TweenAlpha>();
		tween.enabled = true;
		tween.delay = (fadeIn) ? 0.0f : k_fadeOutDelay;
		tween.Play( fadeIn );
	}
	
	private float DuckBonusScore
	{
		get { return m_duckBonusScore; }
		set 
		{
			m_duckBonusScore = value;
			m_scoreLabel.text = m_duckBonusScore.ToString("#,##0");
		}
	}
}
