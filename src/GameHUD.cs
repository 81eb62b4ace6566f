using UnityEngine;

/// <summary>
/// What the level shows over the game: time left, players' indicators, scores and touch controls.
/// The time shows the Warmup countdown, then the play time left (in Survival, the time survived): orange from
/// Parameters.TIME_DISPLAY_TRESHOLD seconds, red from TIME_DISPLAY_TRESHOLD_RED.
/// </summary>
public class GameHUD : MonoBehaviour
{
	public PlayerIndicator indicator;
	public DeathmatchScore deathmatchScore;
	public SpriteText timeText;

	private ActualGame game;

	public void Initialize()
	{
		game = (ActualGame)GameIF.GetGame();
	}

	public void InitializeArrows1P(InputAbstraction input, Color color)
	{
		Show(input, color);
	}

	public void InitializeJoystick1P(InputAbstraction input, Color color)
	{
		Show(input, color);
	}

	public void InitializeArrows2P(InputAbstraction inputLeft, InputAbstraction inputRight, Color colorLeft, Color colorRight)
	{
		Show(inputLeft, colorLeft);
		Show(inputRight, colorRight);
	}

	/// <summary>
	/// Shows a touch control's graphic in its player's color.
	/// </summary>
	private static void Show(InputAbstraction input, Color color)
	{
		input.gameObject.active = true;
		((InputTouch)input).color = color;
	}

	private void Update()
	{
		bool limited = game.rules.timeLimit > 0; // Survival has no limit: the time survived shows
		int left = (int)Mathf.Ceil(limited ? Mathf.Max(0, game.rules.GetTimeLeft()) : -game.rules.GetTimeLeft());
		string text = game.phase == ActualGame.GamePhase.Warmup ? game.PhaseSecondsLeft().ToString()
			: game.phase == ActualGame.GamePhase.Playing ? left / 60 + ":" + (left % 60).ToString("00") : "";
		if (text != timeText.Text)
		{
			timeText.Text = text;
			timeText.SetColor(game.phase != ActualGame.GamePhase.Playing || !limited || left > Parameters.TIME_DISPLAY_TRESHOLD ? Color.white
				: left > Parameters.TIME_DISPLAY_TRESHOLD_RED ? new Color(1, 0.5f, 0) : Color.red);
		}
	}
}
