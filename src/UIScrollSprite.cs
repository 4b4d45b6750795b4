/*
 * An NGUI sprite that takes its texture coordinates from a start UV and a UV size set from
 * outside, not from the atlas sprite rectangle. Setting either property marks the widget changed,
 * so NGUI rebuilds its geometry. OnFill then emits a 3 by 3 grid of quads that sample within the
 * rectangle running from startUV to startUV plus uvOffset. TextureScrollSprite moves startUV each
 * frame to show successive images.
 */
using UnityEngine;

[AddComponentMenu("NGUI/UI/Sprite (Scroll) ")]
[ExecuteInEditMode]
public class UIScrollSprite : UISprite
{
	Vector2 uvOffset = Vector2.zero;
	Vector2 startUV = Vector2.zero;
	
	public Vector2 UVOffset
	{
		get
		{
			return uvOffset;
		}
		
		set
		{
			// Only an actual change triggers a rebuild, whereas StartUV rebuilds on every set.
			if (value != uvOffset)
			{
				uvOffset = value;
				MarkAsChanged();
				UpdateUVs(true);
			}
		}
	}
	
	public Vector2 StartUV
	{
		get
		{
			return startUV;
		}
		
		set
		{
			startUV = value;
			MarkAsChanged();
			UpdateUVs(true);
		}
	}
	
	protected Rect mInner;
	protected Rect mInnerUV;
	protected Vector3 mScale = Vector3.one;
	public Rect innerUV {
		get {
			UpdateUVs(false);
			return mInnerUV;
		}
	}
	
	/// <summary>
	/// Only flags the widget as changed; no UV rectangle is computed from the atlas here.
	/// </summary>
	public override void UpdateUVs (bool force)
	{
		mChanged = true;
	}
	
	/// <summary>
	/// Draw the sprite.
	/// </summary>
	
	public override void OnFill (BetterList<Vector3> verts, BetterList<Vector2> uvs, BetterList<Color32> cols)
	{
		// v holds four split positions per axis in local space, with x running from 0 to 1 and y
		// from 0 to -1.
		Vector2[] v = new Vector2[4];
		Vector2[] u = new Vector2[4];
		
		Texture tex = mainTexture;
		v[0] = Vector2.zero;
		v[1] = Vector2.zero;
		v[2] = new Vector2 (1f, -1f);
		v[3] = new Vector2 (1f, -1f);
		
		if (tex != null)
		{
			float pixelSize = atlas.pixelSize;
			// Border widths are the gaps between the inner and outer UV rectangles, scaled by the
			// atlas pixel size.
			float borderLeft = (mInnerUV.xMin - mOuterUV.xMin) * pixelSize;
			float borderRight = (mOuterUV.xMax - mInnerUV.xMax) * pixelSize;
			float borderTop = (mInnerUV.yMax - mOuterUV.yMax) * pixelSize;
			float borderBottom = (mOuterUV.yMin - mInnerUV.yMin) * pixelSize;
			
			
			Vector3 ls = cachedTransform.localScale;
			ls.x = Mathf.Max(0f, ls.x);
			ls.y = Mathf.Max(0f, ls.y);
			// Local scale per texture pixel; dividing a border by it gives its share of the
			// widget, so a 0.05 UV border on a 256-wide texture with an x scale of 64 becomes 0.05
			// * 256 / 64 = 0.2.
			Vector2 actualSpriteSize = new Vector2 (ls.x/tex.width, (ls.y)/tex.height);
			
	       Vector2 actualBorder = new Vector2 (borderLeft/actualSpriteSize.x, borderTop/actualSpriteSize.y);
			Vector2 actualBorder1 = new Vector2 (borderRight/actualSpriteSize.x, borderBottom/actualSpriteSize.y);
			
	        Pivot pivotType = pivot;
			// When the two borders together exceed the widget width, right pivots start the grid
			// left of 0 by the excess so that the right edge stays put; otherwise v[0].x stays 0.
			// The bottom case below does the same on y.
			if (pivotType == Pivot.Right || pivotType == Pivot.TopRight || pivotType == Pivot.BottomRight)
			{
				v[0].x = Mathf.Min (0f, 1f - (actualBorder1.x + actualBorder.x));
				v[1].x = v[0].x + actualBorder.x;
				v[2].x = v[0].x + Mathf.Max (actualBorder.x, 1f - actualBorder1.x);
				v[3].x = v[0].x + Mathf.Max (actualBorder.x + actualBorder1.x, 1f);
			}
			else
			{
				v[1].x = actualBorder.x;
				v[2].x = Mathf.Max (actualBorder.x, 1f - actualBorder1.x);
				v[3].x = Mathf.Max (actualBorder.x + actualBorder1.x, 1f);
			}
			
			if (pivotType == Pivot.Bottom || pivotType == Pivot.BottomLeft || pivotType == Pivot.BottomRight)
			{
				v[0].y = Mathf.Max (0f, -1f - (actualBorder1.y + actualBorder.y));
				v[1].y = v[0].y + actualBorder.y;
				v[2].y = v[0].y + Mathf.Min (actualBorder.y, -1f - actualBorder1.y);
				v[3].y = v[0].y + Mathf.Min (actualBorder.y + actualBorder1.y, -1f);
			}
			else
			{
				v[1].y = actualBorder.y;
				v[2].y = Mathf.Min (actualBorder.y, -1f - actualBorder1.y);
				v[3].y = Mathf.Min (actualBorder.y + actualBorder1.y, -1f);
			}
			
	        // The grid loop reads u[i].x for column splits and u[i].y for row splits, so each
	        // entry supplies one coordinate per axis.
	        u[0] = new Vector2(startUV.x, startUV.y);
			u[1] = new Vector2(startUV.x, startUV.y + uvOffset.y);
			u[2] = new Vector2(startUV.x + uvOffset.x, startUV.y);
			u[3] = new Vector2(startUV.x + uvOffset.x, startUV.y + uvOffset.y);
		}
		else
		{
			// No texture: use zero UVs
			for(int j=0; j<4; ++j)
			{
				u[j] = Vector2.zero;
			}
		}
		
		// Nine cells, each with four vertices, UVs and colors; the center cell is skipped when
		// fillCenter is off, which leaves a hole.
		for (int x = 0; x < 3; ++x)
		{
			int x2 = x + 1;
			
			for (int y = 0; y < 3; ++y)
			{
				if (!fillCenter && x == 1 && y == 1) continue;
				
				int y2 = y + 1;
				
				verts.Add (new Vector3(v[x2].x, v[y].y, 0f));
				verts.Add (new Vector3(v[x2].x, v[y2].y, 0f));
				verts.Add (new Vector3(v[x].x, v[y2].y, 0f));
				verts.Add (new Vector3(v[x].x, v[y].y, 0f));
				
				uvs.Add (new Vector2(u[x2].x, u[y].y));
				uvs.Add (new Vector2(u[x2].x, u[y2].y));
				uvs.Add (new Vector2(u[x].x, u[y2].y));
				uvs.Add (new Vector2(u[x].x, u[y].y));
				
				cols.Add(color);
				cols.Add(color);
				cols.Add(color);
				cols.Add(color);
			}
		}
	}
}
