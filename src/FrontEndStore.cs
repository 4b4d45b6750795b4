using UnityEngine;

/// <summary>
/// Front end store.
/// </summary>
public class FrontEndStore : GameMode
{
    /// <summary>
    /// Initializes a new instance of the <see cref="FrontEndStore"/> class.
    /// </summary>
    public FrontEndStore()
    {
    }

    /// <summary>
    /// Raises the all assets loaded event.
    /// </summary>
    public override void OnAllAssetsLoaded()
    {
    }

    /// <summary>
    /// Update the specified deltaTime.
    /// </summary>
    /// <param name="deltaTime">Delta time.</param>
    public override void Update(float deltaTime)
    {
    }

    /// <summary>
    /// Destroy this instance.
    /// </summary>
    public override void Destroy()
    {
    }

    /// <summary>
    /// Finalizes an instance of the <see cref="FrontEndStore"/> class.
    /// </summary>
    ~FrontEndStore()
    {
    }
}
