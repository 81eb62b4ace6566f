// Stand-in for the SpriteText component of a GUI package: a line of text on screen, kept as its
// string and color. The start prints what is shown through textSet.
using System;
using UnityEngine;

public class SpriteText : MonoBehaviour
{
	public string text = "";
	public Color color = Color.white;
	public static Action<SpriteText> textSet;

	public string Text
	{
		get { return text; }
		set
		{
			text = value;
			textSet?.Invoke(this);
		}
	}

	public void SetColor(Color c)
	{
		color = c;
	}
}
