/*
 * Game mode that hands its lifecycle to the MaterialView singleton: Init after all assets load,
 * DoUpdate every frame without the frame time, and Destroy on teardown.
 */
using UnityEngine;

public class MaterialViewer : GameMode
{
    public MaterialViewer()
    {
        mMode = eMode.MaterialView;
    }
    public override void Destroy()
    {
        MaterialView.Instance.Destroy();
    }

    public override void Update(float deltaTime)
    {
        MaterialView.Instance.DoUpdate();
    }

    public override void LateUpdate()
    {
    }

    public override void OnAllAssetsLoaded()
    {
        MaterialView.Instance.Init();
    }
}
