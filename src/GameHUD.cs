using UnityEngine;

/// <summary>
/// What the level shows over the game: time left, players' indicators, scores and touch controls.
/// </summary>
public class GameHUD : MonoBehaviour
{
	public PlayerIndicator indicator;
	public DeathmatchScore deathmatchScore;

	public void Initialize() { }
	public void InitializeArrows1P(InputAbstraction input, Color color) { }
	public void InitializeJoystick1P(InputAbstraction input, Color color) { }
	public void InitializeArrows2P(InputAbstraction inputLeft, InputAbstraction inputRight, Color colorLeft, Color colorRight) { }
}
