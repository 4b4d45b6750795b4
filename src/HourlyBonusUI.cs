/*
 * A Unity MonoBehaviour for the hourly bonus screen. Every method, including the Start and Update
 * messages, has an empty body, so attaching it adds no behaviour.
 */
using UnityEngine;

public class HourlyBonusUI : MonoBehaviour
{
	public HourlyBonusUI()
	{
	}

	/// <summary>
	/// Unity calls Start once before the first Update and Update once per frame, and it finds them
	/// by name even though they are private.
	/// </summary>
	private void Start()
	{
	}

	private void Update()
	{
	}

	public void Destroy()
	{
	}

	public void CreateList(int count)
	{
	}

	public void CreateRewardItem(BonusType type)
	{
	}

	private void ProcessButton(UIImageButton button, string userData)
	{
	}

	private void ShowPopUp(bool maxReached, bool zeroAvailable, bool isFreeHealth)
	{
	}

	private void ShowConfirmationPopUp(string imagePath, string userData, bool isHealth, bool isStamina)
	{
	}

	private void AddHealth(object userData)
	{
	}

	private void AddStamina(object userData)
	{
	}

	private void OnOkButtonPressed(object userData)
	{
	}

	private void OnCancelButtonPressed(object userData)
	{
	}

	private void UpdateText(UISysFontLabel lable, HourlyBonus bonus)
	{
	}

	private void OnFreeHealthPotionGenerated(int totalCount)
	{
	}

	private void OnFreeStaminaPotionGenerated(int totalCount)
	{
	}
}
