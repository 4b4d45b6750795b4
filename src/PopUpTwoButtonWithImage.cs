/*
 * A two-button popup that can show an image. SetImage instantiates an item prefab and gives its
 * UITexture a new material instance showing the texture from the given Resources path.
 */
using UnityEngine;

public class PopUpTwoButtonWithImage : PopUpTwoButton
{
    public GameObject imageHingePoint;

    public void SetImage(string path)
    {
        // A null or empty path adds nothing.
        if( !string.IsNullOrEmpty(path) )
        {
            GameObject item = GameObject.Instantiate(Resources.Load("Core/Prefabs/Social/Item")) as GameObject;

            Texture2D sprite = Resources.Load(path,typeof (Texture2D)) as Texture2D;

            UITexture texture = item.GetComponentInChildren<UITexture>();
            if( texture != null )
            {
                texture.material = GameObject.Instantiate(Resources.Load("Material/Image", typeof(Material))) as Material;
                texture.material.mainTexture = sprite;
            }

            item.transform.parent = gameObject.transform;
            // The item takes the hinge point's world position, while its local scale is reset to
            // 1.
            item.transform.position = imageHingePoint.transform.position;
            item.transform.localScale = new Vector3(1,1,1);
        }
    }
}
