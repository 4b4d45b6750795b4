/*
 * Shows a thumbnail texture on the object's renderer and applies the inspector-assigned texture on
 * Awake.
 */
using UnityEngine;

public class ItemThumb : MonoBehaviour {
	public Texture2D _thumb;
	void Awake() {
		SetTexture(_thumb);
	}

  public void SetTexture(Texture2D thumb) {
    // A null argument is ignored, keeping the current texture.
    if (thumb != null) {
      _thumb = thumb;
      renderer.material.mainTexture = _thumb;
    }
  }
  public Texture2D GetTexture() {
    return _thumb;
  }
}
