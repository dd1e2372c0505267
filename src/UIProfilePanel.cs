/*
 * Writes a profile's update time into the child label named time, or dashes when there is no
 * profile.
 */
using UnityEngine;

public class UIProfilePanel : MonoBase
{
	private UILabel 		m_createdTime;
	
	protected override void Awake()
	{
		Transform t = transform.FindChild( "time" );
		if ( t != null )
		{
			m_createdTime = t.GetComponent<UILabel>();
		}
	}
	
	public void Draw( PlayerProfile profile )
	{
		if ( profile != null )
		{
			SetCreateTime( profile.UpdateTime );
		}
		else
		{
			// MinValue stands for no profile and is rendered as three dashes.
			SetCreateTime( System.DateTime.MinValue );
		}
	}
	
	//private
	private void SetCreateTime( System.DateTime time )
	{
		if( time != System.DateTime.MinValue )
		{
			// Two-digit year, month and day, then 12-hour time with no AM/PM marker, e.g. an
			// update at 15:07 shows as 3:07.
			m_createdTime.text = time.ToString( "yy-MM-dd h:mm" );
		}
		else
		{
			m_createdTime.text = "---";
		}
	}
}
