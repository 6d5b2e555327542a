using UnityEngine;

/// <summary>
/// The puzzle's panels, score and fade animation.
/// </summary>
public class Level_UI : MonoBehaviour
{
	#region Unity inspector
	public GameObject			Win_Panel;
	public GameObject			Loose_Panel;
	public Animator				Animator_FadeOut;
	#endregion

	#region Public variables
	public int					Add_Score;
	#endregion
}
