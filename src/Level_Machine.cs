using UnityEngine;

/// <summary>
/// One asset that Level and Audio_Setting share across scenes: the level played, its music and
/// background, and the music clips.
/// </summary>
public class Level_Machine : ScriptableObject
{
	#region Public variables
	public int					Level;
	public int					Music_Count;
	public Sprite[]				Background;
	public int					Background_count;
	public AudioClip[]			Music_Clip_Menu;
	public AudioClip[]			Music_Clip_Level;
	#endregion
}
