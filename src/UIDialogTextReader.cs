/*
 * Pages through a text asset inside a dialog. SetContents splits the asset into pages at each
 * "<p>" marker, dropping empty pieces. It then sets the title and text layout and shows the
 * current page. OnGoBackward and OnGoForward move one page, and CanChangePage keeps the index
 * inside the page list. After each move the arrow buttons are enabled only where a further move is
 * possible.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class UIDialogTextReader : UIDialogPause
{
	public UILabel m_titleLabel;
	public UILabel m_textBox;
	public TextAsset m_textAsset;
	public UIButtonController m_goBackwardButton;
	public UIButtonController m_goForwardButton;
	
	[Serializable]
	public class TextRecord
	{
		public string m_text;
		public string m_textKey;
		
		public string LocalizedText
		{
			get
			{
				// A non-empty key is looked up in Localization. Otherwise the raw text is used, as
				// it is for every page built from the asset.
				return ( m_textKey != null && m_textKey.Length > 0 ) ? Localization.instance.Get( m_textKey ) : m_text;
			}
		}
	}
	
	private List<TextRecord> m_textRecords;
	private int m_textBoxPage;
	private TextRecord m_title;
	
	private void Awake() 
	{
	}
	
	public override void OnEnter(EventArguments args)
	{
		base.OnEnter(args);
		m_textBoxPage = 0;
	}
	
	public void SetContents(TextRecord titleRecord, TextAsset textAsset, 
		                    UIWidget.Pivot alignment, float textScale, float textOffsetY)
	{
		m_title = titleRecord;
		m_textAsset = textAsset;
		m_textRecords = new List<TextRecord>();
		
		if( m_textAsset != null )
		{
			string[] pages = m_textAsset.text.Split( new string[]{"<p>"}, StringSplitOptions.RemoveEmptyEntries );
			foreach( string page in pages )
			{
				TextRecord record = new TextRecord();
				record.m_text = page; 
				record.m_textKey = null;
				m_textRecords.Add( record );
			}
		} 
		
		m_textBox.pivot = alignment;
		// Scale is multiplied into, and offset added onto, the label's current transform.
		m_textBox.transform.localScale *= textScale;
		m_textBox.transform.localPosition += new Vector3( 0.0f, textOffsetY, 0.0f );
		
		m_titleLabel.text = m_title.LocalizedText; 
		// A direction of 0 always passes CanChangePage, so this only redraws the current page and
		// the arrows.
		ChangePage(0);
	}
	
	public void OnGoBackward()
	{
		ChangePage( -1 );
	}
	
	public void OnGoForward()
	{
		ChangePage( 1 );
	}
	
	public void ChangePage( int direction )
	{
		if( CanChangePage( direction ) )
		{
			m_textBoxPage += direction;
			m_textBox.text = m_textRecords[ m_textBoxPage ].LocalizedText; 
			DrawNavigationButtons();
		}
	}
	
	public bool CanChangePage( int direction )
	{
		if( direction > 0 )
		{
			// For example, with 3 pages forward is allowed from pages 0 and 1 but not from page 2.
			return m_textRecords.Count > m_textBoxPage + 1;
		}
		else if( direction < 0 )
		{
			return m_textBoxPage > 0;
		}
		return true;
	}
	
	private void DrawNavigationButtons()
	{
		m_goBackwardButton.SetEnabled( CanChangePage(-1), false);
		m_goForwardButton.SetEnabled( CanChangePage( 1), false );
		// If the focused button was just disabled, it is briefly re-enabled to switch its
		// highlight off. A Down press is then sent through OnDialogButtonPressed so the dialog's
		// own navigation handles the focus.
		if( !m_currentFocusButton.IsEnabled )
		{
			m_currentFocusButton.SetEnabled( true, false );
			m_currentFocusButton.SwitchState(false);
			m_currentFocusButton.SetEnabled( false, false ); 
			ButtonArguments args = new ButtonArguments();
			args.m_buttonName = "Down"; 
			OnDialogButtonPressed(args);
		}
	}	
	
	public override void OnExit(EventArguments args)
	{
		base.OnExit(args);
	}
}
