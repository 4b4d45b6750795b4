// Stand-in for the SysFont plugin: the texture a system-font label's text is rendered into. No
// pixels are made; it keeps the text's measured size. The measure is plain: a character is half
// the point size wide, a line one point size (times the height correction) high; text wraps at
// word breaks to MaxWidthPixels and is cut at MaxHeightPixels (0 means no limit).
using System.Collections.Generic;
using UnityEngine;

public class SysFontTexture
{
	public string Text { get; private set; }
	public int TextWidthPixels { get; private set; }
	public int TextHeightPixels { get; private set; }
	public int LineCount { get; private set; }

	public void Update(string text, float pointSize, float heightCorrection, int maxWidthPixels, int maxHeightPixels)
	{
		Text = text ?? "";
		float charWidth = Mathf.Max(1f, pointSize * 0.5f);
		float lineHeight = Mathf.Max(1f, pointSize * heightCorrection);
		int maxChars = (maxWidthPixels > 0) ? Mathf.Max(1, Mathf.FloorToInt(maxWidthPixels / charWidth)) : int.MaxValue;

		List<string> lines = new List<string>();
		foreach (string paragraph in Text.Split('\n'))
		{
			string line = "";
			foreach (string word in paragraph.Split(' '))
			{
				string next = (line.Length == 0) ? word : line + " " + word;
				if (next.Length <= maxChars || line.Length == 0)
				{
					line = next;
				}
				else
				{
					lines.Add(line);
					line = word;
				}
			}
			lines.Add(line);
		}

		int widest = 0;
		foreach (string line in lines)
		{
			widest = Mathf.Max(widest, line.Length);
		}
		float width = Mathf.Min(widest, maxChars) * charWidth;
		float height = lines.Count * lineHeight;
		if (maxHeightPixels > 0)
		{
			height = Mathf.Min(height, maxHeightPixels);
		}
		LineCount = (Text.Length == 0) ? 0 : lines.Count;
		TextWidthPixels = (Text.Length == 0) ? 0 : Mathf.CeilToInt(width);
		TextHeightPixels = (Text.Length == 0) ? 0 : Mathf.CeilToInt(height);
	}
}
