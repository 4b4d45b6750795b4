/*
 * Does nothing on entry, exit or update, so it leaves the player idle and inert.
 */
using UnityEngine;

public class PlayerStateBlank : PlayerController.State
{

    public PlayerStateBlank()
    { }

    public override void OnEnterState()
    { }

    public override void OnExitState()
    {}

    public override void Update()
    {}
}
