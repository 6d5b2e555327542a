using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// The puzzle field: fills its grid with cubes of colorCount colours, which fall into their places
/// at fallSpeed units a second. Level sets both just after it instantiates the field.
/// </summary>
public class Level_Field : MonoBehaviour
{
	#region Unity inspector
	[SerializeField]
	private int					_width = 6;
	[SerializeField]
	private int					_height = 8;
	[SerializeField]
	private GameObject			_pref_Cube;
	[SerializeField]
	private Sprite[]			_sprite_Colors;						//One sprite a colour
	#endregion

	#region Public variables
	public float				fallSpeed;
	public int					colorCount;
	#endregion

	#region Private variables
	private List<Transform>		_cubes = new List<Transform>();		//Row by row, from the bottom
	#endregion

	void Start()
	{
		//Each cube starts one field height above its place
		for (int y = 0; y < _height; y++)
			for (int x = 0; x < _width; x++)
			{
				GameObject cube = Instantiate(_pref_Cube, transform);
				cube.GetComponent<SpriteRenderer>().sprite = _sprite_Colors[Random.Range(0, colorCount)];
				cube.transform.position = new Vector3(x, y + _height, 0);
				_cubes.Add(cube.transform);
			}
	}

	void Update()
	{
		for (int i = 0; i < _cubes.Count; i++)
		{
			Vector3 position = _cubes[i].position;
			position.y = System.Math.Max(i / _width, position.y - fallSpeed * Time.deltaTime);
			_cubes[i].position = position;
		}
	}
}
