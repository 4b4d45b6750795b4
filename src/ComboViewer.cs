/// <summary>
/// Game mode for the combo view that creates its fight style data manager and hands init, per-frame
/// update and destroy to the ComboView singleton.
/// </summary>
public class ComboViewer : GameMode
{
	public ComboViewer()
	{
		mMode = eMode.ComboView;

		EnemyFightStyleDataManager = new HdEnemyFightStyleDataManager();
	}

	public override void Destroy()
	{
		ComboView.Instance.Destroy();
	}

	public override void Update(float deltaTime)
	{
		ComboView.Instance.DoUpdate();
	}

	public override void LateUpdate()
	{
	}

	public override void OnAllAssetsLoaded()
	{
		ComboView.Instance.Init();
	}
}
