/*
 * One chapter button on the selection menu labels itself with its one-based chapter number and
 * enables or disables itself from the saved lock state. It also shows its selection arrow while
 * its button controller reports it as selected.
 */
using UnityEngine;

public class UIChapterNode : MonoBehaviour 
{
	public int			m_chapterID;
	public UILabel		m_chapterNameLabel;
	public UISprite		m_background;
	public UISprite		m_selectArrow;
	
	private void Awake()
	{
		if ( m_chapterNameLabel != null )
		{
			// Chapter IDs are zero-based, so chapter 0 is labelled "1".
			m_chapterNameLabel.text=(m_chapterID+1).ToString();
		}
	}
	
	private void Update()
	{
		// Looked up every frame; the node needs a UIButtonController on the same object.
		UIButtonController buttonController = gameObject.GetComponent<UIButtonController>();
		if ( m_selectArrow != null )
		{
			m_selectArrow.gameObject.SetActive( buttonController.IsSelected );
		}
	}
	
	public void InitLevelInformation( int levelID )
	{
		
		PlayerChapterProgress chapterProgress = Singleton<SaveLoadManager>.Instance.CurrentProfile.GetLevelProgressByID( levelID ).GetChapterProgressByID( m_chapterID );

		
		UIImageButton imageButton = gameObject.GetComponent<UIImageButton>();
		// The image button and the controller are set from the same lock flag so input and look
		// agree.
		imageButton.isEnabled = !chapterProgress.IsLocked;
		
		UIButtonController buttonController = gameObject.GetComponent<UIButtonController>();
		buttonController.SetEnabled( !chapterProgress.IsLocked, false );
	}
}
