/*
 * Shows the ducks of a brace as a row of icon nodes and slides the row when the brace changes.
 * Awake spawns the icons from the object cache, spaced m_iconOffset apart, and records the row's
 * rest position. Redraw stores the duck list and either redraws at once or starts a slide state.
 * That state's first tick redraws the icons from the list, then UpdateSliding eases the row back
 * to rest over m_slideTime. Update steps the state machine with real time, which Time.timeScale
 * does not affect.
 */
using UnityEngine;
using Pinball;
using System.Collections.Generic;
using Utility;

public class UIBrace : MonoBehaviour 
{
	public UIDuckNode		m_duckNodePrefab;
	
	private float 			m_slideTime = 0.5f;
	
	public Vector3			m_iconScale = new Vector3(1.0f, 1.0f, 1.0f );
	
	private List<UIDuckNode>	m_duckIconList;
	
	private List<Duck>		m_currentBrace;
	
	public Vector3			m_iconOffset;
	
	private Vector3			m_startingPosition;
	private Vector3			m_endingPosition;
	
	private SimpleStateMachine	m_stateMachine;
	private float				m_lastTime;
	
	private void Awake()
	{
		m_duckIconList = new List<UIDuckNode>();
		if( m_duckNodePrefab != null )
		{
			Vector3 offset = Vector3.zero;
			// Icon i sits i offsets from the first, so the third is placed at 2 * m_iconOffset.
			for( int i = 0; i < Globals.k_ducksInBraceCount; i++ )
			{
				GameObject go = ObjectCacheManager.Spawn<GameObject>( m_duckNodePrefab.gameObject, 
															transform.position, Quaternion.identity );
				UIDuckNode node = go.GetComponent<UIDuckNode>();
				node.transform.parent = transform;
				node.transform.localPosition = offset;
				node.transform.localScale = m_iconScale;
				offset += m_iconOffset;
				
				m_duckIconList.Add( node );
			}
		}
		
		m_stateMachine = new SimpleStateMachine(null);
		m_stateMachine.SetState(null);
		m_lastTime = Time.realtimeSinceStartup;
		// Every slide ends at this rest position.
		m_endingPosition = transform.localPosition;
	}
	
	private void UpdateSlideDown( float stateTimer )
	{
		if( stateTimer == 0.0f )
		{
			DrawBrace();
			
			// Starts one offset away and eases back to the rest position kept from Awake, so the row
			// ends at rest even when it was still sliding.
			m_startingPosition = m_endingPosition + m_iconOffset;
		}
		
		if( UpdateSliding(stateTimer) ) 
		{
			m_stateMachine.SetState(null);
		}
	}
	
	private void UpdateSlideUp( float stateTimer )
	{
		if( stateTimer == 0.0f )
		{
			DrawBrace();
			
			// Mirrors the slide down, starting one offset the other way.
			m_startingPosition = m_endingPosition - m_iconOffset;
		}
		
		if( UpdateSliding(stateTimer) ) 
		{
			m_stateMachine.SetState(null);
		}
	}
	
	private bool UpdateSliding( float stateTimer )
	{
		// Progress is the eased fraction of the 0.5 second slide. The state clears once progress
		// reaches 1.
		float percentDone = GameHelpers.EaseOut( stateTimer / m_slideTime );
		transform.localPosition = Vector3.Lerp( m_startingPosition, m_endingPosition, percentDone ); 
		return (percentDone >= 1.0f);
	}
	
	private void DrawBrace()
	{
		// Icon i shows duck i, and icons past the brace's count are hidden. An icon is switched on
		// only when its duck has a photo, and a dirty photo is retaken before use.
		int braceDuckCount = m_currentBrace.Count;
		for( int i = 0; i < m_duckIconList.Count; i++ )
		{
			UIDuckNode iconToSet = m_duckIconList[i];
			if( i < braceDuckCount )
			{
				Duck duckToSet = m_currentBrace[i];
				// The loot multiplier is truncated to an int for display.
				iconToSet.SetMultiplier( (int)(duckToSet.Inventory.GetScoreMultiplierFromLoot()) );
				if( duckToSet.DuckPhoto != null )
				{
					if( duckToSet.DuckPhoto.IsDirty )
					{
						duckToSet.DuckPhoto.RetakePhoto();
					}
					iconToSet.SetPhoto( duckToSet.DuckPhoto.PhotoMaterial );
					iconToSet.gameObject.SetActive(true);	
				}
			}
			else
			{
				iconToSet.gameObject.SetActive(false);
			}
		}
	}
	
	private void Update()
	{
		if( m_stateMachine != null )
		{
			m_stateMachine.Update( Time.realtimeSinceStartup - m_lastTime );
			m_lastTime = Time.realtimeSinceStartup;
		}
	}
	
	/// <summary>
	/// ducks is kept by reference and read again when the slide state first ticks. REMOVE and
	/// ROTATE_DOWN share the slide down. Any other change redraws in place without moving.
	/// </summary>
	public void Redraw( List<Duck> ducks, Brace.ChangeType changeType )
	{
		m_currentBrace = ducks;
		
		switch( changeType )
		{
			case Brace.ChangeType.REMOVE :
				m_stateMachine.SetState( UpdateSlideDown );
				break;
			
			case Brace.ChangeType.ROTATE_DOWN :
				m_stateMachine.SetState( UpdateSlideDown );
				break;
			
			case Brace.ChangeType.ROTATE_UP :
				m_stateMachine.SetState( UpdateSlideUp );
				break;
			
			default :
				DrawBrace();
				break;
		}
	}
}
