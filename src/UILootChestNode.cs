/*
 * Animates a loot chest reveal. A slot reel cycles through wearable set icons, then the chest
 * shows either its closed state with a set icon or its open state with the loot icon and a glow.
 * StartSpinningWithLootID builds a shuffled deck of slots ending in the loot's own slot. Update
 * draws one card each time the reel timer expires and plays a spin sound, until the deck is empty.
 * Visibility is set through sprite alpha rather than by activating objects.
 */
using UnityEngine;
using System.Collections.Generic;
using static Wearable;

public class UILootChestNode : MonoBehaviour 
{
	public UISprite 	m_lootChestClosed;
	public UISprite 	m_lootChestOpen;
	public UISprite 	m_lootChestGlow;
	public UISprite 	m_lootIcon;
	public UISprite 	m_setIcon;
	
	// Slot reel vars.
	private List<ESlot> 	m_deckOfSlots;
	/// <summary>
	/// Realtime at which the next card is drawn; zero means the reel is stopped, which is what
	/// IsSpinning reads.
	/// </summary>
	private float 			m_slotTimer 				= 0;
	private float 			m_slotTime 					= 0.2f;
	/// <summary>
	/// Number of copies of each ESlot value put in the deck before shuffling.
	/// </summary>
	private int				k_slotDeckSize				= 3;
	private Pinball.SoundDictionary.ClipType[] 	m_slotSounds	= new Pinball.SoundDictionary.ClipType[]{	Pinball.SoundDictionary.ClipType.UI_SPIN_SOUND1,
																											Pinball.SoundDictionary.ClipType.UI_SPIN_SOUND2,
																											Pinball.SoundDictionary.ClipType.UI_SPIN_SOUND3,
																											Pinball.SoundDictionary.ClipType.UI_SPIN_SOUND4 };
	
	public void Awake()
	{
		SetSpriteVisibility( m_lootChestClosed, false );
		SetSpriteVisibility( m_lootChestOpen, false );
		SetSpriteVisibility( m_lootChestGlow, false );
		SetSpriteVisibility( m_lootIcon, false );
		SetSpriteVisibility( m_setIcon, false );
	}
	
	private void SetSpriteVisibility( UISprite sprite, bool isVisible )
	{
		// Alpha is written directly, so all five sprites must be assigned for Awake to succeed.
		sprite.alpha = ( isVisible ? 1.0f : 0.0f ); 
	}
	
	public void Update()
	{
		// Did the slot stop?
		if( IsSpinning && ( m_slotTimer < Time.realtimeSinceStartup ) )
		{
			// A successful draw restarts the 0.2-second timer; once the deck is empty the setter
			// stores zero and the reel stops.
			IsSpinning = TakeASlotFromTheDeck();
		}
	}
	
	// Deck of slots functions.
	public void StartSpinningWithLootID( LootDefine.LootID lootID )
	{
		List<ESlot> selection = new List<ESlot>();
		
		// With k_slotDeckSize at 3, each ESlot value appears three times before the shuffle.
		for( int i = k_slotDeckSize; i > 0; --i )
		{
			foreach( ESlot slot in System.Enum.GetValues( typeof( ESlot ) ) )
				selection.Add( slot );
		}
		
		m_deckOfSlots = selection.ShuffleFast();
		
		LootDefine loot = Singleton<EntityDefine>.Instance.GetLootByID( lootID );
		if( loot != null )
			m_deckOfSlots.Add( loot.m_slot );
			
		IsSpinning = true;
	}
	
	public bool IsSpinning
	{
		get {return m_slotTimer != 0;}
		// Setting true schedules the next draw m_slotTime seconds from now; setting false clears
		// the timer to zero.
		set {m_slotTimer = value ? ( Time.realtimeSinceStartup + m_slotTime ) : 0;}
	}
	
	public void ShowLootChest( bool isOpen, LootDefine.LootID lootID )
	{
		SetSpriteVisibility( m_lootChestClosed, !isOpen );
		SetSpriteVisibility( m_lootChestOpen, isOpen );
		
		if( isOpen )
		{
			string iconName = null;
			
			if( m_lootIcon != null )
			{
				LootDefine loot = Singleton<EntityDefine>.Instance.GetLootByID( lootID );
				if( loot != null )
					iconName = loot.m_icon;
			}
			
			ShowLootBoxContentsByName( iconName );
			// The glow appears only when the loot was found and its icon name read;
			// ShowLootBoxContentsByName has already hidden the set icon.
			ShowGlow( iconName != null );
		}
		else
		{
			string iconName	= null;
			
			if ( m_lootIcon != null )
			{
				LootDefine loot = Singleton<EntityDefine>.Instance.GetLootByID( lootID );
				if ( loot != null )
				{
					// Closed, the chest shows the icon of the wearable for the loot's slot rather
					// than the loot's own icon.
					iconName	= Singleton<EntityDefine>.Instance.GetWearableBySlot( loot.m_slot ).m_iconName;
				}
			}
			ShowLootBoxSetIconByName( iconName );
			ShowGlow( false );
		}
	}
	
	// Private functions.
	private bool TakeASlotFromTheDeck()
	{
		if( m_deckOfSlots.Count > 0 )
		{
			ESlot slot = m_deckOfSlots[ 0 ];
			m_deckOfSlots.RemoveAt( 0 );
			
			string iconName = Singleton<EntityDefine>.Instance.GetWearableBySlot( slot ).m_iconName;
			ShowLootBoxSetIconByName( iconName );
			
			// Masking with 3 maps any slot value onto the four spin sounds, e.g. slot value 5
			// gives index 1, the second sound.
			MonoSingleton<UIHudController>.Instance.PlaySoundLowPriority( m_slotSounds[ (int)slot & 3 ] );
			
			return true;
		}
		
		return false;
	}
	
	private void ShowLootBoxSetIconByName( string spriteName )
	{
		if ( spriteName != null )
		{
			m_setIcon.spriteName = spriteName;
			SetSpriteVisibility( m_setIcon, true );
		}
		else
		{
			SetSpriteVisibility( m_setIcon, false );
		}
		
		// Showing a set icon also hides the loot icon and the glow, so the two icons do not show
		// together.
		SetSpriteVisibility( m_lootIcon, false );
		ShowGlow( false );
	}
	
	private void ShowLootBoxContentsByName( string spriteName )
	{
		if ( spriteName != null )
		{
			m_lootIcon.spriteName = spriteName;
			SetSpriteVisibility( m_lootIcon, true );
		}
		else
		{
			SetSpriteVisibility( m_lootIcon, false );
			ShowGlow( false );
		}
		
		SetSpriteVisibility( m_setIcon, false );
	}
	
	private void ShowGlow( bool isGlowing )
	{
		SetSpriteVisibility( m_lootChestGlow, isGlowing );
		}
}
