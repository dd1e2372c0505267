/*
 * Shows a trophy card for a completed loot set, with the set's name, completion date, count and a
 * photo of a duck dressed in the set. Draw starts a state machine stepped in real time.
 * UpdateInitDuck dresses the menu brace's duck with ID 0 in the set's full outfit. UpdateTakePhoto
 * then photographs it into this node's render texture, fills the labels and clears the state.
 * IsBusy stays true until that sequence ends, and a null trophy hides the labels and photo
 * instead.
 */
using UnityEngine;
using Pinball;

public class UIDuckTrophyNode : MonoBehaviour 
{
	public UILabel 			m_setNameLabel;
	public UILabel			m_dateLabel;
	public UILabel			m_countLabel;
	public UITexture		m_duckPhoto;
	
	public MeshRenderer	 	m_duckPhotoTarget;

	private PlayerTrophy 	m_trophy;

	public Material 		PhotoMaterial 
	{
		get
		{
			// Built on first use. A 256 by 256 render texture with a 24-bit depth buffer becomes
			// the main texture of the target renderer's material, which Unity returns as a
			// per-renderer instance.
			if( m_photoMaterial == null )
			{
				RenderTexture rt = new RenderTexture(256, 256, 24);
				m_photoMaterial = m_duckPhotoTarget.material;
				
				m_photoMaterial.SetTexture( "_MainTex", rt );
			}
			
			return m_photoMaterial;
		}
	}
	
	public bool IsBusy 
	{
		get { return m_stateMachine != null && m_stateMachine.CurrentState != null; }
	}
	
	private Material 				m_photoMaterial;
	private Utility.SimpleStateMachine	m_stateMachine;
	private float						m_lastTime;

	private void Awake() 
	{
		if( m_setNameLabel != null )
		{
			m_setNameLabel.gameObject.SetActive(false);
		}

		if( m_dateLabel != null )
		{
			m_dateLabel.gameObject.SetActive(false);
		}	
		
		if( m_countLabel != null )
		{
			m_countLabel.gameObject.SetActive(false);
		}
		
		if( m_duckPhoto != null )
		{
			m_duckPhoto.gameObject.SetActive(false);
		}		
	}
		
	public void Draw( PlayerTrophy trophy )
	{
		if( m_stateMachine == null )
		{
			m_stateMachine = new Utility.SimpleStateMachine(null);
		}
		
		m_stateMachine.SetState(UpdateInitDuck);
		// Real time, as Update measures it.
		m_lastTime = Time.realtimeSinceStartup;
		m_trophy = trophy;
	}

	public void Update()
	{
		if( m_stateMachine != null )
		{
			m_stateMachine.Update( Time.realtimeSinceStartup - m_lastTime );
			m_lastTime = Time.realtimeSinceStartup;
		}
	}
	
	private void UpdateInitDuck( float stateTime )
	{
		if( m_trophy != null )
		{
			Duck duckToGarb = MonoSingleton<UIMenuBraceController>.Instance.m_brace.GetDuckWithID(0);
			BraceList.DuckInfo info = BraceList.GetFullyDressedDuck( m_trophy.SetID, m_trophy.LevelID );
			MonoSingleton<UIMenuBraceController>.Instance.m_brace.SetDuckInfo( duckToGarb, info );
		}

		// Dressing happens in its own state, and the photo is taken in the next one.
		m_stateMachine.SetState(UpdateTakePhoto);
	}
	
	private void UpdateTakePhoto( float stateTime )
	{
		if( m_trophy != null )
		{
			Duck duckToShoot = MonoSingleton<UIMenuBraceController>.Instance.m_brace.GetDuckWithID(0);
			TakePhoto( duckToShoot );
			
			if( m_setNameLabel != null )
			{
				m_setNameLabel.text = Singleton<EntityDefine>.Instance.GetLootSetByID( m_trophy.SetID ).Name;
				m_setNameLabel.gameObject.SetActive(true);
			}
			
			if( m_dateLabel != null )
			{
				// Shows month and day only, two digits each.
				m_dateLabel.text = m_trophy.CompletionDate.ToString("MM-dd");
				m_dateLabel.gameObject.SetActive(true);
			}
			
			if( m_countLabel != null )
			{
				// A count of 0 shows "?", matching the greyed photo that TakePhoto gives such
				// trophies.
				m_countLabel.text = (m_trophy.Count > 0) ? m_trophy.Count.ToString() : "?";
				m_countLabel.gameObject.SetActive(true);
			}
		}	
		else
		{
			if( m_setNameLabel != null )
			{
				m_setNameLabel.gameObject.SetActive(false);
			}
			
			if( m_dateLabel != null )
			{
				m_dateLabel.gameObject.SetActive(false);
			}
			
			m_duckPhoto.gameObject.SetActive(false);
			
			if( m_countLabel != null )
			{
				m_countLabel.gameObject.SetActive(false);
			}			
		}
		
		m_stateMachine.SetState(null);
	}
	
	public void TakePhoto( Duck duck )
	{
		if( duck != null && PhotoMaterial != null )
		{
			RenderTexture rt = PhotoMaterial.GetTexture("_MainTex") as RenderTexture;
			MonoSingleton<DuckPhotoBooth>.Instance.TakeAPhoto( duck, rt );
			
			// This reads m_trophy, so it needs a trophy set by Draw. Trophies with a count of 0
			// are drawn with a flat, dim grey shader.
			if( m_trophy.Count == 0 )
			{
				m_photoMaterial.shader = Shader.Find( "GUI/3D Text Shader" );
				m_photoMaterial.color = new Color(0.3f, 0.3f, 0.3f, 0.8f );
			}
		
			m_duckPhoto.material = PhotoMaterial;
			m_duckPhoto.gameObject.SetActive(true);
		}
	}
}
