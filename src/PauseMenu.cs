using UnityEngine;

/// <summary>
/// The in-game pause menu: resume, restart, help, sound toggles and quit.
/// </summary>
public class PauseMenu : MonoBehaviour
{
	public bool showingScoreOnPause;
	public bool helpDisplayed;
	public bool helpOverlayIsBlack;
	public InputToggleMusic toggleMusicButton;
	public InputToggleFX toggleFxButton;

	public void Initialize() { }
	public void Pause() { }
	public void Resume() { }
	public void desactivate() { }
	public void ShowButtons() { }
}
