// Stand-in for 2D Toolkit's tk2dTextMesh: a text label that keeps its text (nothing is drawn).
using UnityEngine;

public class tk2dTextMesh : MonoBehaviour
{
	[SerializeField]
	private string _text = string.Empty;

	public string text
	{
		get { return _text; }
		set { _text = value; }
	}
}
