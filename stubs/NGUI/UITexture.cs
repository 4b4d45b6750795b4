// Stand-in for NGUI: a widget that shows a whole texture through its material. Keeps the material
// (and so the texture) it is given. Draws nothing.
using UnityEngine;

public class UITexture : UIWidget
{
	[SerializeField] Material mMat;

	public override Material material
	{
		get { return mMat; }
		set
		{
			mMat = value;
			mChanged = true;
		}
	}

	public override void MakePixelPerfect()
	{
		Texture tex = mainTexture;
		if (tex != null)
		{
			Vector3 scale = cachedTransform.localScale;
			scale.x = tex.width;
			scale.y = tex.height;
			cachedTransform.localScale = scale;
		}
		base.MakePixelPerfect();
	}

	public override string ScreenText
	{
		get
		{
			Texture tex = mainTexture;
			string name = (tex != null) ? tex.name : ((mMat != null) ? mMat.name : "");
			return "texture \"" + name + "\"";
		}
	}
}
