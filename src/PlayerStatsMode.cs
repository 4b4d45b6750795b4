/*
 * A game mode tagged PlayerStats whose asset-load, per-frame update, destroy and finalizer hooks
 * all do nothing.
 */
using UnityEngine;

public class PlayerStatsMode : GameMode
{
    public PlayerStatsMode() : base()
    {
        this.mMode = GameMode.eMode.PlayerStats;
    }

    public override void OnAllAssetsLoaded()
    {
    }

    public override void Update(float deltaTime)
    {
    }

    public override void Destroy()
    {
    }

    ~PlayerStatsMode()
    {
    }
}
