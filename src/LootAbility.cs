/// <summary>
/// What a loot piece does besides its looks; LootDefine.m_abilityValue is its amount.
/// </summary>
public enum LootAbility
{
	ENone = 0,
	// Adds m_abilityValue to the duck's score multiplier.
	EScoreMultiplier
}
