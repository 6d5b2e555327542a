using UnityEngine;

/// <summary>
/// The screen fade; its fade-out also saves the prefs.
/// </summary>
public class Fade_Screen : MonoBehaviour
{
	#region Public variables
	public static Fade_Screen	Instance;
	#endregion

	void Awake()
	{
		Instance = this;
	}

	#region Public methods
	public void FadeOut_Fade_Save()
	{
		GetComponent<Animator>().SetTrigger("FadeOut");
		PlayerPrefs.Save();
	}
	#endregion
}
