/*
 * Idle player state that keeps the idle clip running. Right after a combo attack it cross-fades in
 * at once. Otherwise it waits for the current animation to end, cross-fades the first time, and
 * then replays the clip whenever it stops.
 */
using UnityEngine;

public class PlayerStateIdle : PlayerController.State
{
    private PlayerCombatData.IdleData _idleData;
    private bool _firstAnimPlayback;

    public override void OnEnterState()
    {
        _idleData = _owner.CurrentPlayerCombatData.Idle;

        if(_fsm.PreviousState == _owner.StateComboAttack)
        {
            _firstAnimPlayback = false;

            _owner.AnimationUtil.CrossFade(_owner.GetAnimPath(_idleData.IdleAnim),_idleData.IdleTime,0.05f);
        }
        else
        {
            _firstAnimPlayback = true;
        }            
        

        // Snaps the character model onto the owner's position on entering idle.
        _owner.CurrentModelSpawner.SetPosition(_owner.gameObject.transform.position);

        _owner.ChangePlayerIfWating();        
    }

    public override void OnExitState()
    {
    }

    public override void ForceIdleAnim()
    {
        _owner.AnimationUtil.Play(_owner.GetAnimPath(_idleData.IdleAnim), _idleData.IdleTime);
    }

    public override void Update()
    {
		if(!(_owner.AnimationUtil.IsPlaying()))
		{
			if(_firstAnimPlayback)
			{
                // The fade is a tenth of the idle duration, for example 0.2 s for IdleTime 2.
                _owner.AnimationUtil.CrossFade(_owner.GetAnimPath(_idleData.IdleAnim), _idleData.IdleTime, _idleData.IdleTime * 0.1f);
			}
			else
			{
          		_owner.AnimationUtil.Play(_owner.GetAnimPath(_idleData.IdleAnim), _idleData.IdleTime);
			}
			
			_firstAnimPlayback = false;
        }
    }
}
