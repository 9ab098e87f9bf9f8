/*
 * Button handlers for the new-game flow: each stores a choice in PlayerPrefs, saves at once, then
 * moves MenuManager to its next panel or starts the game.
 */
using UnityEngine;

public class PlayParameters : MonoBehaviour 
{
	public void SetGender (bool isMale)
	{
		PlayerPrefs.SetInt("gender", isMale ? 1 : 0);
		PlayerPrefs.Save();

		GoNextPanel();
	}

	public void SetGameMode (bool isTutorial)
	{
		PlayerPrefs.SetInt("isTutorial", isTutorial ? 1 : 0);
		PlayerPrefs.Save();

		// Choosing the tutorial skips any further panels and starts the game at once.
		if (isTutorial)
		{
			StartGame();
		}
		else
		{
			GoNextPanel();
		}
	}

	public void SetDifficulty (int diff)
	{
		// The value is clamped to 0..2, so 5 is stored as 2 and -1 as 0.
		PlayerPrefs.SetInt("difficulty", Mathf.Clamp(diff, 0, 2));
		PlayerPrefs.Save();

		StartGame();
	}

	private void GoNextPanel()
	{
		if (MenuManager.Instance)
		{
			MenuManager.Instance.NextPanel();
		}
	}

	private void StartGame()
	{
		if (MenuManager.Instance)
		{
			MenuManager.Instance.StartGame();
		}
	}
}
