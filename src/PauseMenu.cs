using UnityEngine;

/// <summary>
/// The in-game pause menu: resume, restart, help, score, sound toggles and quit. Escape opens and
/// closes it (ActualGame.Update); the help pages are shown by Connection while helpDisplayed and
/// helpOverlayIsBlack are set.
/// </summary>
public class PauseMenu : MonoBehaviour
{
	public ActualGame game;
	public GameObject buttons;
	public bool showingScoreOnPause;
	public bool helpDisplayed;
	public bool helpOverlayIsBlack;
	public InputToggleMusic toggleMusicButton;
	public InputToggleFX toggleFxButton;

	public void Initialize()
	{
		toggleMusicButton.isOn = game.musicOn;
		toggleFxButton.isOn = game.FXSoundOn;
		desactivate();
	}

	public void Pause()
	{
		game.isInPause = true;
	}

	public void Resume()
	{
		desactivate();
	}

	/// <summary>
	/// Closes the menu with its help and score.
	/// </summary>
	public void desactivate()
	{
		game.isInPause = false;
		showingScoreOnPause = false;
		helpDisplayed = false;
		helpOverlayIsBlack = false;
	}

	/// <summary>
	/// Shows the buttons while the menu is open and neither help nor score covers it.
	/// </summary>
	public void ShowButtons()
	{
		buttons.active = game.isInPause && !helpDisplayed && !showingScoreOnPause;
	}

	public void ShowHelp()
	{
		helpDisplayed = true;
		helpOverlayIsBlack = true;
		buttons.active = false;
	}

	public void HideHelp()
	{
		helpDisplayed = false;
		helpOverlayIsBlack = false;
	}

	public void ToggleScore()
	{
		showingScoreOnPause = !showingScoreOnPause;
	}

	public void Restart()
	{
		game.Restart();
	}

	public void Quit()
	{
		game.rules.QuitGame();
		Connection.GetConnection().FadeOffToQuitGame();
	}
}
