/*
 * Shows a "+N" bonus counter that fades in and out and plays more tweens as N grows.
 * SetBonusCounter only records a changed value and raises a flag, and the next Update writes the
 * label and picks the tweens. SetBonusCounterActive and StartFade use the TweenAlpha's
 * callWhenFinished name as shared state: a fade-out names OnEndOfFadeOut, which deactivates the
 * object.
 */
using UnityEngine;
using Pinball;

public class UIBonusCounterPanel : MonoBehaviour 
{
	public UILabel	m_label;

	private bool	m_isDirty;
	private int		m_bonusValue;
	
	public void Awake()
	{
	}
	
	private void Update()
	{
		// Tweens stack by threshold: 1 fades in, 2 to 3 scale, 4 to 5 add position, 6 to 8 add
		// colour, and 9 or more add rotation. For example, 6 plays scale, position and colour.
		if( m_isDirty )
		{
			m_label.text = string.Format( "+{0}", m_bonusValue );
			if( m_bonusValue == 1 )
			{
				StartFade(true);
			}
			if( m_bonusValue > 1 )
			{
				PlayTweener( m_label.gameObject.GetComponent<TweenScale>(), true );
			}
			if( m_bonusValue >= 4 )
			{
				PlayTweener( m_label.gameObject.GetComponent<TweenPosition>(), true );
			}
			if( m_bonusValue >= 6 )
			{				
				PlayTweener( m_label.gameObject.GetComponent<TweenColor>(), true );
			}
			if( m_bonusValue >= 9 )
			{
				PlayTweener( m_label.gameObject.GetComponent<TweenRotation>(), true );
			}			
			m_isDirty = false;
		}
	}
	
	public void SetBonusCounterActive( bool isActive )
	{
		// A panel still fading out counts as hidden, so showing it again is not skipped.
		bool isShown = gameObject.activeSelf && gameObject.GetComponent<TweenAlpha>().callWhenFinished != "OnEndOfFadeOut";
		if( isActive != isShown )
		{
			if( !isActive )
			{
				StartFade(false);
			}
			else
			{
				gameObject.SetActive( isActive );
				StartFade(true);
			}
		}
	}
	
	public void SetBonusCounter( int number )
	{
		// Setting the current value again does nothing, so tweens replay only on a change. The
		// value starts at 0, so setting 0 first shows nothing.
		if( number != m_bonusValue )
		{
			m_isDirty = true;
			m_bonusValue = number;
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
