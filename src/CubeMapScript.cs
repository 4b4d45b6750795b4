using UnityEngine;

public class CubeMapScript : MonoBehaviour {

	public Cubemap cubemap;
	
	void Start () 
	{
	}
	
	public void GenerateCubemap()
	{
		gameObject.camera.RenderToCubemap(cubemap);
	}
	
	// Update is called once per frame
	void Update () 
	{
	
	}
}
