using UnityEngine;

/// <summary>
/// Music and menu sounds, kept across scenes, with the sound settings panel.
/// </summary>
public class Audio_Setting : MonoBehaviour
{
	#region Unity inspector
	public AudioSource			_source_Music;
	public Level_Machine		_level_Machine;
	[SerializeField]
	private AudioSource			_source_FX;
	[SerializeField]
	private AudioClip[]			_clip_FX_Menu;
	[SerializeField]
	private GameObject			_panel_Setting;
	#endregion

	#region Public variables
	public static Audio_Setting	Instatnce;
	#endregion

	void Awake()
	{
		Instatnce = this;
		DontDestroyOnLoad(gameObject);
	}

	#region Public methods
	public void Play_FX_Menu(int index)
	{
		_source_FX.clip = _clip_FX_Menu[index];
		_source_FX.Play();
	}

	//Settings button and the panel's close button call this method.
	public void Button_Setting(bool open)
	{
		_panel_Setting.SetActive(open);
	}

	public void Play_Music_Sound(int index, bool loop, bool menu)
	{
		_source_Music.clip = menu ? _level_Machine.Music_Clip_Menu[index] : _level_Machine.Music_Clip_Level[index];
		_source_Music.loop = loop;
		_source_Music.Play();
	}
	#endregion
}
