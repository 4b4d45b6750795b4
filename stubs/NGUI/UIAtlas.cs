// Stand-in for NGUI: an atlas of sprites. Holds its material, pixel size and the names of the
// sprites it contains (for sprite animations); no texture packing.
using System.Collections.Generic;
using UnityEngine;

public class UIAtlas : MonoBehaviour
{
	[SerializeField] Material material;
	[SerializeField] float mPixelSize = 1f;
	public string[] spriteNames = new string[0];

	public Material spriteMaterial
	{
		get { return material; }
		set { material = value; }
	}

	public float pixelSize
	{
		get { return mPixelSize; }
		set { mPixelSize = value; }
	}

	public List<string> GetListOfSprites(string match)
	{
		List<string> list = new List<string>();
		foreach (string name in spriteNames)
		{
			if (string.IsNullOrEmpty(match) || name.StartsWith(match, System.StringComparison.Ordinal))
			{
				list.Add(name);
			}
		}
		list.Sort(System.StringComparer.Ordinal);
		return list;
	}
}
