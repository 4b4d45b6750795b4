/*
 * A flip-book on an effect plane: the material's texture is a grid of mColumns x mRows frames,
 * read left to right and top to bottom. Play(duration) starts the book over that many seconds at
 * its first frame; Animate(t) shows the frame for time t, the last frame once t reaches the
 * duration.
 */
using UnityEngine;

public class AnimationUV : MonoBehaviour
{
	public int mColumns = 1;
	public int mRows = 1;

	private float mDuration = 1.0f;

	public void Play(float duration)
	{
		mDuration = duration;
		Animate(0.0f);
	}

	public void Animate(float time)
	{
		int columns = Mathf.Max(1, mColumns);
		int rows = Mathf.Max(1, mRows);
		int frameCount = columns * rows;
		float progress = mDuration > 0.0f ? Mathf.Clamp01(time / mDuration) : 1.0f;
		int frame = Mathf.Min((int)(progress * frameCount), frameCount - 1);

		Renderer planeRenderer = gameObject.renderer;
		if (planeRenderer == null)
		{
			return;
		}
		Material material = planeRenderer.material;
		material.mainTextureScale = new Vector2(1.0f / columns, 1.0f / rows);
		material.mainTextureOffset = new Vector2((float)(frame % columns) / columns, 1.0f - (float)(frame / columns + 1) / rows);
	}
}
