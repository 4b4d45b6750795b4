/*
 * Abstract base for game modes. Subclasses set mMode in their constructor and override the
 * lifecycle hooks, which are all empty here except Destroy, which releases
 * EnemyFightStyleDataManager when one is set.
 */
using UnityEngine;


public abstract class GameMode
{
	public enum eMode : int
	{
		Invalid = -1,
		Intro = 0,
		Bootup,
		Store,
		WorldMap,
		PlayerStats,
		ComicStrip,
		FightScene,
		Welcome,
		ModelView,
		ComboView,
		MaterialView,
		LevelSelect,
		BattleSelect,
		DebugProfileSelect,
		
		Count,
	};

	protected eMode mMode;
	
	protected GameMode ()
	{	
	}
	
	
	public eMode Mode
	{
		get
		{ 
			return mMode;
		}
	}
	
	public bool CameraPathEditMode
	{ get; set; }
	
	
	// specifically for effect
	public HdEnemyFightStyleDataManager EnemyFightStyleDataManager { get; protected set; }
	
	/// <summary>
	/// Only subclasses can set this; FrontEndWorldMap sets it to true once its first panels are
	/// open.
	/// </summary>
	public bool AllAssetLoaded	{get; protected set;}
	
	public virtual void Init ()
	{	
	}
	
	public virtual void Destroy ()
	{
		if ( EnemyFightStyleDataManager != null )
		{
			EnemyFightStyleDataManager.Destroy();
		}
	}
	
	public virtual void Update(float deltaTime)
	{	
	}
	
	/**LateUpdate after all other updates were called */
	public virtual void LateUpdate()
	{
	}
	
	public virtual void OnApplicationEnterBackgound()
	{
	}

	public virtual void OnApplicationEnterForeground()
	{
	}
	
	public virtual void OnAllAssetsLoaded()
	{
	}
}
