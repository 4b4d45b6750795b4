/*
 * Game mode for model viewing. The constructor sets the mode and creates an enemy fight-style data
 * manager. Initialization after asset loading, per-frame updates and teardown are all passed to
 * the ModelView singleton.
 */
using UnityEngine;

/// <summary>
/// Model viewer game mode contains model view.
/// </summary>
public class ModelViewer : GameMode 
{
	#region Constructor
	public ModelViewer()
	{
		mMode = GameMode.eMode.ModelView;
		EnemyFightStyleDataManager = new HdEnemyFightStyleDataManager();
	}
	#endregion
		
	#region Public Methods
	public override void Destroy ()
	{
		ModelView.Instance.Destroy();
	}

	public override void Update (float deltaTime)
	{
		ModelView.Instance.DoUpdate();
	}

	public override void LateUpdate ()
	{
	}
	
	public override void OnAllAssetsLoaded()
	{
		ModelView.Instance.Init();
	}
	#endregion
}
