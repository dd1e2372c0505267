/*
 * Holds the player's experience level, starting at 1, and its score.
 */
using UnityEngine;

[System.Serializable]
public class PlayerExperience
{

    public PlayerExperience ()
	{
		Level = 1;
		LevelScore = 0;
	}

	public int Level 
	{
		get;set;	
	}
	public int LevelScore 
	{
		get;set;
	}
	
}
