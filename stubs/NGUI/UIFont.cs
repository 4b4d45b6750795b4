// Stand-in for NGUI: a bitmap font. There are no glyphs here, so the printed size is a plain
// metric: every character advances half a line, and each line is one line high.
using UnityEngine;

public class UIFont : MonoBehaviour
{
	public enum SymbolStyle
	{
		None,
		Uncolored,
		Colored,
	}

	public Material material;
	[SerializeField] BMFont mFont = new BMFont();

	public BMFont bmFont
	{
		get { return mFont; }
	}

	public Vector2 CalculatePrintedSize(string text, bool encoding, SymbolStyle symbols)
	{
		return PrintedSize(text);
	}

	// Size in line heights: the widest line's characters times one half by the number of lines.
	public static Vector2 PrintedSize(string text)
	{
		if (string.IsNullOrEmpty(text))
		{
			return Vector2.zero;
		}
		string[] lines = text.Split('\n');
		int widest = 0;
		foreach (string line in lines)
		{
			widest = Mathf.Max(widest, line.Length);
		}
		return new Vector2(widest * 0.5f, lines.Length);
	}
}

// Stand-in for NGUI: the bitmap font data of a UIFont (only its character size is read).
[System.Serializable]
public class BMFont
{
	public int charSize = 16;
}
