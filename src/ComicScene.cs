using UnityEngine;

public class ComicScene : GameMode
{	
	public ComicScene() : base()
	{
	    mMode = eMode.ComicStrip;
	}
	
	public override void OnAllAssetsLoaded()
	{
	}

	public override void Update(float deltaTime)
	{
	}	
	
	~ComicScene()
	{
	}
	
	/**gets called from the Main singleton instance*/
	public override void Destroy ()
	{
	}
}
