/*
 * Forwards combat health values to the player and enemy Bar components and shows the end-of-match
 * text. The setup methods fill a bar to its total, and the hit methods pass the new value to
 * Bar.Set, which clamps it.
 */
using UnityEngine;

public class CombatGui : MonoBehaviour 
{
	public Bar _playerBar;
	public Bar _enemyBar;

	public GUITexture _restartApp;
	public GUIText _restartAppTxt;

	public void PlayerHit(float current)
	{
		this._playerBar.Set(current);
	}
	
	public void EnemyHit(float current)
	{
		this._enemyBar.Set(current);
	}
	
	public void SetupEnergyBar(float playerTotal, float enemyTotal)
	{
		this._playerBar.Setup(playerTotal, playerTotal);
		this._enemyBar.Setup(enemyTotal, enemyTotal);
	}

	public void SetupPlayerEnergyBar(float playerTotal)
	{
		this._playerBar.Setup(playerTotal, playerTotal);
	}

	public void SetupEnemyEnergyBar(float enemyTotal)
	{
		this._enemyBar.Setup(enemyTotal, enemyTotal);
	}

	/// <summary>
	/// Shares the same text and background with SetLost; only the wording differs.
	/// </summary>
	public void SetVictory()
	{
		_restartAppTxt.text = "Victory";
		_restartApp.GetComponent<GUITexture>().enabled = true;
		_restartAppTxt.GetComponent<GUIText>().enabled = true;
	}

	public void SetLost()
	{
		_restartAppTxt.text = "Defeat";
		_restartApp.GetComponent<GUITexture>().enabled = true;
		_restartAppTxt.GetComponent<GUIText>().enabled = true;
	}
}
