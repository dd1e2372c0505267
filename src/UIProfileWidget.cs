/*
 * Save-slot button display that writes a profile's experience level and last update time into
 * every label of two lists. An empty slot shows 0 and dashes.
 */
using UnityEngine;
using System.Collections.Generic;

public class UIProfileWidget : UIButtonDisplayWidget
{
	public List< UILabel >	m_completedNumberLabels;
	public List< UILabel >	lastPlayedDateLabels;
	
	public void Init( )
	{
		// Empty text and key leave the base label blank.
		base.Init( string.Empty, string.Empty, 1.0f );		
	}
	
	public void Draw( PlayerProfile profile )
	{
		if ( profile != null )
		{
			// The count shown is the player's experience level.
			SetCount( profile.PlayerExperience.Level );
			SetLastPlayedDate( profile.UpdateTime );
		}
		else
		{
			SetCount( 0 );
			SetLastPlayedDate( System.DateTime.MinValue );
		}
	}	
	
	private void SetCount( int count )
	{
		string countStr = count.ToString();
		
		foreach ( UILabel label in m_completedNumberLabels )
		{
			label.text = countStr;
		}
	}
	
	//private
	private void SetLastPlayedDate( System.DateTime time )
	{
		string dateStr;
		if ( time != System.DateTime.MinValue )
		{
			// Same format as UIProfilePanel, so a 12-hour time carries no AM/PM marker.
			dateStr = time.ToString( "yy-MM-dd h:mm" );			
		}
		else
		{
			dateStr = "---";
		}
		
		foreach ( UILabel label in lastPlayedDateLabels )
		{
			label.text = dateStr;
		}
	}
}
