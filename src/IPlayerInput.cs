/*
 * Contract for receiving player inputs; the block, dodge and combo calls each carry a pressed
 * flag.
 */
using UnityEngine;

public interface IPlayerInput
{
    void HandleBlock(bool pressed);
    void HandleDodge(CombatEnums.DodgeDirection dodgeDirection, bool pressed, bool isTap);
    void HandleGesturePattern(GesturePattern pattern);
    void HandleGesture(Gesture.GestureData data);
    void HandleCombo(bool pressed);
}
