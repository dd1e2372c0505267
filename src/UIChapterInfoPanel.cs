/*
 * Shows the name, high score and two alternating loot-icon sets of the chapter under focus,
 * sliding in and out with a position tween. SetChapterInfo fills the panel at once when it is off
 * screen, or plays the tween backwards when it is on screen. OnAnimationDone, the tween's finished
 * callback, flips the on-screen flag. Once the panel has left, it refills the contents and plays
 * the tween forwards again. Update cross-fades the two icon sets except while the panel is
 * retracting.
 */
using UnityEngine;
using System.Collections.Generic;


public class UIChapterInfoPanel : MonoBehaviour
{
	public List<UISprite>						m_lootIcons1;
	public List<UISprite>						m_lootIcons2;
	
	private UILabel			m_chapterName;
	private UILabel			m_scoreRecord;
	private UITweener		m_tweener;
	
	private int				m_levelID;
	private int				m_chapterID;
	
	private bool			m_panelIsOnScreen; 
	/// <summary>
	/// Set while the tween plays backwards; Update pauses the icon cross-fade during that time.
	/// </summary>
	private bool			m_panelIsRizing; 
	
	private float			m_iconChangeTimer 		= 0.0f;
	/// <summary>
	/// Period in seconds handed to the ping-pong ease that drives the icon cross-fade.
	/// </summary>
	private float			m_iconChangeTime 		= 3.0f;
	
	
	private void Awake()
	{
		Transform t = transform.FindChild( "chapter_name" );
		if ( t != null )
		{
			m_chapterName = t.GetComponent<UILabel>();
		}
		t = transform.FindChild( "high_score_num" );
		if( t != null )
		{
			m_scoreRecord = t.GetComponent<UILabel>();
		}
		m_tweener = GetComponent<TweenPosition>();
		m_panelIsOnScreen = false;
		
	}
	
	public void SetChapterInfo( int levelID, int chapterID )
	{
		m_levelID = levelID;
		m_chapterID = chapterID;
		
		// Off screen the new contents can be written at once; on screen the panel retracts first
		// and ChangePanelContents then runs from OnAnimationDone.
		if( m_panelIsOnScreen == false)
		{
			ChangePanelContents();
		}
		else
		{
			PlayAnimation( false );
		}
	}

	private void PlayAnimation(bool forwards)
	{
		m_tweener.Play( forwards );
		m_panelIsRizing = !forwards;
	}
	
	public void OnAnimationDone()
	{
		// Each finished tween toggles the flag, so it stays correct only if every Play runs to its
		// end and calls back.
		m_panelIsOnScreen = !m_panelIsOnScreen;
		if( m_panelIsOnScreen == false)
		{
			ChangePanelContents();
		}
	}
	
	public void Update()
	{
		//Chapter Reward Ticker
		if (!m_panelIsRizing)
		{
			// Only shown on off icon at a time.
			float 	fadeDelta	= Utility.GameHelpers.PingPongWithEase( m_iconChangeTimer, m_iconChangeTime );
			// The two sets get complementary alphas, e.g. a fadeDelta of 0.25 gives set one 0.25
			// and set two 0.75.
			ShowLootIcons( m_lootIcons1, 0, fadeDelta );
			ShowLootIcons( m_lootIcons2, 1, 1.0f-fadeDelta );
			m_iconChangeTimer += Time.deltaTime;
		}
	}

	//private functions
	private void ChangePanelContents()
	{
		ChapterDefine		chapterDefine	=Singleton<EntityDefine>.Instance.GetLevelByID( m_levelID ).GetChapterByID( m_chapterID );
		
		if ( m_chapterName != null )
		{
			m_chapterName.text = chapterDefine.ChapterName;
		}
		if ( m_scoreRecord != null )
		{
			m_scoreRecord.text =
				Singleton<SaveLoadManager>.Instance.CurrentProfile.GetLevelProgressByID( m_levelID ).GetChapterProgressByID( m_chapterID ).ScoreRecord.ToString();
		}

		ShowLootIcons( m_lootIcons1, 0, 1.0f );
		ShowLootIcons( m_lootIcons2, 1, 0.0f );
		// Restarting the timer begins the cross-fade cycle anew for the newly shown chapter.
		m_iconChangeTimer = 0.0f;
		m_panelIsRizing = false;
		PlayAnimation( true );
	}

	private void ShowLootIcons( List<UISprite> lootIcons, int lootSetIndex, float alphaValue )
	{
		ChapterDefine	chapterDefine	= Singleton<EntityDefine>.Instance.GetLevelByID( m_levelID ).GetChapterByID( m_chapterID );
		
		if ( lootIcons != null && chapterDefine.LootSets.Count > 0 )
		{
			//clamp the set index in bounds; this should really never happen
			if ( lootSetIndex >= chapterDefine.LootSets.Count )
			{
				// A chapter with a single loot set shows that same set in both icon lists.
				lootSetIndex = chapterDefine.LootSets.Count - 1;
			}
			
			List<LootDefine.LootID> lootIDs = LootSetDefine.GetLootIDListFromSetID( chapterDefine.LootSets[lootSetIndex] );
			int i = 0;
			// Icons are indexed in step with the loot IDs, so each list needs at least as many
			// sprites as the chapter's largest loot set.
			foreach ( LootDefine.LootID lootID in lootIDs )
			{
				LootDefine	loot	= Singleton<EntityDefine>.Instance.GetLootByID( lootID );
				lootIcons[i].spriteName = loot.m_icon;
				lootIcons[i].alpha = alphaValue;
				i++;
			}
		}
	}
}
