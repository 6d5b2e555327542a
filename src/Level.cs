using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using System.Collections;

/// <summary>
/// Loads puzzle level fields from Level_Machine settings and returns to the main menu after the
/// final level.
/// </summary>
public class Level : MonoBehaviour
{
	#region Unity inspector
	[SerializeField]
	private Level_Machine		_scene_Machine;
	[SerializeField]
	private Level_Field			_pref_level_Field;
	[SerializeField]
	private float				_fall_Speed = 4.3f;
	[SerializeField]
	private Level_UI			_level_UI;
	#endregion

	#region Private variables
	private Level_Field			_level_Field;						//Level field which is instantiated
	private Fade_Screen			_fade_Screen;
	private Audio_Setting		_audio_Setting;
	#endregion

	void Start () 
	{
		//External singletons
		_audio_Setting				= Audio_Setting.Instatnce;
		_fade_Screen				= Fade_Screen.Instance;

		Load_Level();
	}

	#region Public methods 
	//Button in inspector call this method.
	public void Button_Next_Level()
	{
		//Destroying current instantiated level field
		Destroy(_level_Field.gameObject);

		Load_Level(); //Instantiation of new level field
		
	}

	private void Load_Level()
	{
		// Level 101 means every level is done. It loads the menu instead of a new field.
		if (_scene_Machine.Level != 101)
		{
			//Set of starting method
			if (_level_UI.Win_Panel.activeSelf)
				_level_UI.Win_Panel.SetActive(false);
			if (_level_UI.Loose_Panel.activeSelf)
				_level_UI.Loose_Panel.SetActive(false);
			_level_UI.Add_Score = 0;
			_level_UI.Animator_FadeOut.SetTrigger("Fade");
			_audio_Setting.Play_Music_Sound(_scene_Machine.Music_Count, true, false);
			//Creation of new level
			_level_Field = Instantiate(_pref_level_Field, transform);
			_level_Field.fallSpeed = _fall_Speed;
			// Levels 20 to 49 use five colours. Every other level uses four.
			if (_scene_Machine.Level < 20)
				_level_Field.colorCount = 4;
			if(_scene_Machine.Level >=20 
				&& _scene_Machine.Level < 50)
				_level_Field.colorCount = 5;
			if (_scene_Machine.Level >= 50)
				_level_Field.colorCount = 4;

			// Needs an object tagged LevelUI with an Image component in the scene.
			// Background_count must be a valid index into Background.
			GameObject.FindGameObjectWithTag("LevelUI").GetComponent<Image>().sprite = _scene_Machine.Background[_scene_Machine.Background_count];
		}
		else
		{
			Load_Main_Menu(); //Load main menu if last level to complete, and save that all levels is completed
		}
	}
	
	public void Load_Main_Menu()
	{
		StartCoroutine(Load_Main_Menu_Delay());

		// Records full completion for the current profile, under a key that ends with the profile
		// number.
		if(_scene_Machine.Level >= 101)
			Save_Load.SetInt("Cub" + Save_Load.GetInt("CurrentProfile"), 1); //Saving is level completed
	}

	//Unity coroutines
	private IEnumerator Load_Main_Menu_Delay()
	{
		_fade_Screen.FadeOut_Fade_Save();

		//Save and load main menu
		yield return new WaitForSeconds(3f);
		_audio_Setting.Play_Music_Sound(0, true, true);
		SceneManager.LoadScene(1);
		StopCoroutine(Load_Main_Menu_Delay());
	}
	#endregion
}
