using UnityEngine;

/// <summary>
/// Saved values of the puzzle, kept in PlayerPrefs.
/// </summary>
public static class Save_Load
{
	#region Public methods
	public static void SetInt(string key, int value)
	{
		PlayerPrefs.SetInt(key, value);
		PlayerPrefs.Save();
	}

	public static int GetInt(string key)
	{
		return PlayerPrefs.GetInt(key);
	}
	#endregion
}
