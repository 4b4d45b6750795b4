/*
 * Contract for the on-screen input layer. It receives gesture data, button presses and stamina
 * changes, plus commands to enable or press the dodge and block controls. Method names mix lower
 * and upper case, and implementations must match each one exactly.
 */
using UnityEngine;

public interface IInputInterface
{
	void setGestureData(Gesture.GestureData data);
	void SetGesturePattern(GesturePattern pattern);
	
	void buttonPressed(CombatEnums.Buttons buttonType);
	void buttonReleased();
	
	void StaminaChangedHandler(float curStamina, float maxStamina);
    void EnableButtons(bool enable);
    
    void EnableDodge(CombatEnums.DodgeDirection direction, bool enable);
    void EnableBlock(bool enable);
    
    void DodgePressed(CombatEnums.DodgeDirection direction, bool pressed);
    void BlockPressed(bool pressed);
    
    void BlockDamage();
    
    void handledInput(InputController.PossibleInputs input);
}
