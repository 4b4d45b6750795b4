/*
 * Runs the victory sequence. On entry it reads the hero's victory clips, disables the buttons,
 * restores normal time, flashes the screen and raises EventVictory. Update is a small state
 * machine. In the In step it waits for the current animation to end, then plays the intro clip and
 * the intro camera animation. In the Loop step, each time nothing is playing, it plays the loop
 * clip and loop camera, with the victory sound only the first time.
 */
using UnityEngine;

public class PlayerStateVictory : PlayerController.State
{   
    private enum VictoryStates
    {
        In,
        Loop,
        Finished
    }

    public override void Init(PlayerController owner, Fsm<PlayerController> fsm)
    {
        base.Init(owner, fsm);
    }
    
    public override void OnEnterState()
    {
        _victoryData = _owner.CurrentHeroData.VictoryAnimData;

        _selectedInVictory = _victoryData.VictoryInAnim;
        _selectedLoopVictory = _victoryData.VictoryLoopAnim;

        _selectedCameraInVictory = _victoryData.VictoryCameraInAnim;
        _selectedCameraLoopVictory = _victoryData.VictoryCameraLoopAnim;
        
        if (_owner.EventEnableButtons != null) _owner.EventEnableButtons(false);

        _soundPlayed = false;

        // Resets any slow motion before the victory animations run.
        Time.timeScale = 1.0f;

        _state = VictoryStates.In;
        StartCameraTransition();
    }

    public override void OnExitState()
    {
    }
    
    public override void Update()
    {
        switch (_state)
        {
            case VictoryStates.In:
                {                    
                    if (!_owner.AnimationUtil.IsPlaying())
                    {                        
                        _owner.AnimationUtil.Play(_owner.GetAnimPath(_selectedInVictory));
                        CombatController.Instance.StartCameraAnimation(_owner.GetVictoryCameraAnimPath(_selectedCameraInVictory));

                        _state = VictoryStates.Loop;
                    }
                } break;
            case VictoryStates.Loop:
                {
                    if (!_owner.AnimationUtil.IsPlaying())
                    {
                        // The guard keeps replays of the loop from repeating the sound.
                        if (!_soundPlayed)
                        {
                            _soundPlayed = true;
                            _owner.SoundController.OnVictory();
                        }
                        _owner.AnimationUtil.Play(_owner.GetAnimPath(_selectedLoopVictory), WrapMode.Loop);
                        CombatController.Instance.StartCameraAnimation(_owner.GetVictoryCameraAnimPath(_selectedCameraLoopVictory));
                    }
                } break;
            case VictoryStates.Finished:
                {
                } break;        
        }
    }

    public void StartCameraTransition()
    {
        // Fallback for calls made before OnEnterState has set _victoryData; it takes the data from
        // the combat data instead of the hero data.
        if (_victoryData == null)
        {
            _victoryData = _owner.CurrentPlayerCombatData.Victory;
        }
        
        _owner.EffectsController.LongFlash(true);

        // Passes the victory window time, the enemy id and the hero's object id.
        if (_owner.EventVictory != null) _owner.EventVictory.Invoke(_victoryData.ShowVictoryWindowTime, _owner.EnemyController.EnemyId(), _owner.CurrentHeroData.ObjectId);
    }

    private PlayerCombatData.VictoryData _victoryData;
    private string _selectedInVictory;
    private string _selectedLoopVictory;

    private string _selectedCameraInVictory;
    private string _selectedCameraLoopVictory;

    private bool _soundPlayed;

    private VictoryStates _state;
}
