/*
 * Tests the touch controls and the camera by starting games through the CarrotHuntTests and
 * ConnectionTests helpers with chosen platforms and preferences, then stepping simulated time.
 * Touch input is faked by assigning Input.touches directly. Each Hold call replaces the whole
 * touch list, so the previous finger is gone. The tests check which input object a player gets,
 * what that input reports for lateral control and jump, and where the camera settles.
 */
using System;
using System.IO;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

public class TouchTests
{
	/// <summary>
	/// One finger held at (x, y), in fractions of the screen's width and height.
	/// </summary>
	private static void Hold(float x, float y)
	{
		// The fractions are scaled by the current screen size, so 0.9 on a 480-wide screen gives x
		// 432. The Stationary phase keeps the finger counted as held.
		Input.touches = new[] { new Touch { position = new Vector2(x * Screen.width, y * Screen.height), phase = TouchPhase.Stationary } };
	}

	[Fact]
	public void OnAndroidTheJoystickShowsInThePlayersColorAndATouchRightOfItsCentreRunsRight()
	{
		// No bots and the Fall map give a fixed scene for the positions used below.
		ActualGame game = CarrotHuntTests.Play(RuntimePlatform.Android, "CONTROLS=CONTROLS_JOYSTICK", "CUSTOM_CH_BOT_COUNT=0", "MAP=MAP_FALL");
		// The cast fails the test if the main player was given any input other than an
		// InputJoystick.
		InputJoystick joystick = (InputJoystick)game.playerMain.input;
		Assert.Same(game.input_1P_joystick, joystick);
		Assert.True(joystick.gameObject.active);
		Assert.Equal(game.playerMain.UIColor, joystick.color);
		Assert.False(game.input_1P_arrowsLeft.gameObject.active);
		CarrotHuntTests.RunUntil(game, ActualGame.GamePhase.Warmup);
		Rabbit rabbit = game.playerMain.rabbit;
		rabbit.pos = new Vector2(12.5f, 7.5f); // On the middle platform
		// joystick.centre is in the same screen fractions Hold takes, so this finger sits 0.1 of
		// the width right of the centre.
		Hold(joystick.centre.x + 0.1f, joystick.centre.y);
		ConnectionTests.Run(0.2f);
		// Starting from x 12.5, 0.2 s of holding must move the rabbit 1 to 1.5 units, which shows
		// it ran right.
		Assert.InRange(rabbit.pos.x, 13.5f, 14);
		Hold(joystick.centre.x, joystick.centre.y + 0.1f);
		// Both values are read without stepping, so they come straight from the current touch.
		Assert.Equal((0f, true), (joystick.GetLateralControl(), joystick.GetJump()));
	}

	[Theory]
	[InlineData(RuntimePlatform.Android, "CONTROLS=CONTROLS_ARROWS_LEFT", "input_1P_arrowsLeft", "")]
	[InlineData(RuntimePlatform.IPhonePlayer, "CONTROLS=CONTROLS_TILT", "input_1P_keyboard", "Unknown Control type:CONTROLS_TILT")]
	[InlineData(RuntimePlatform.Android, "MAP=MAP_FALL", "input_1P_keyboard", "")]
	[InlineData(RuntimePlatform.WindowsPlayer, "CONTROLS=CONTROLS_JOYSTICK", "input_1P_keyboard", "")]
	public void EachControlOptionOnEachPlatformGivesItsInput(RuntimePlatform platform, string pref, string input, string logged)
	{
		// Console.Error is captured only while the game starts, so the unknown-control message can
		// be matched. It is restored before the asserts run.
		StringWriter log = new StringWriter();
		TextWriter stderr = Console.Error;
		Console.SetError(log);
		ActualGame game = CarrotHuntTests.Play(platform, pref);
		Console.SetError(stderr);
		// input names a field of ActualGame, and reflection reads that field's value.
		Assert.Same(typeof(ActualGame).GetField(input).GetValue(game), game.playerMain.input);
		// Match.Value is empty when nothing matches, so the "" cases assert that no
		// unknown-control message was logged.
		Assert.Equal(logged, Regex.Match(log.ToString(), "Unknown Control type:\\S+").Value);
		// The arrows overlay is active exactly when the expected input is not the keyboard.
		Assert.Equal(input != "input_1P_keyboard", game.input_1P_arrowsLeft.gameObject.active);
	}

	[Fact]
	public void TwoPlayersOnTheJoystickOptionPlayOnTheirHalvesArrowsInTheirColors()
	{
		ActualGame game = CarrotHuntTests.Play(RuntimePlatform.Android, "CONTROLS=CONTROLS_JOYSTICK", "CUSTOM_LOCAL_COUNT=2");
		InputTouch left = (InputTouch)game.playerLeft.input, right = (InputTouch)game.playerRight.input;
		Assert.Same(game.input_2P_arrowsLeft_playerLeft, left);
		Assert.Same(game.input_2P_arrowsLeft_playerRight, right);
		Assert.Equal((game.playerLeft.UIColor, game.playerRight.UIColor), (left.color, right.color));
		Assert.True(left.gameObject.active && right.gameObject.active);
		// A finger in the left tenth of the screen moves only the left player, with lateral 1.
		Hold(0.1f, 0.2f);
		Assert.Equal((1f, false, 0f, false), (left.GetLateralControl(), left.GetJump(), right.GetLateralControl(), right.GetJump()));
		Hold(0.9f, 0.2f);
		// The left player drops back to 0 once the finger is on the right half, so each input
		// reads only its own half.
		Assert.Equal((0f, false, 0f, true), (left.GetLateralControl(), left.GetJump(), right.GetLateralControl(), right.GetJump()));
	}

	/// <summary>
	/// The camera of a Fall game on the platform and screen, after it has eased onto the local
	/// rabbit standing at pos.
	/// </summary>
	private static Vector3 Camera(RuntimePlatform platform, int width, int height, Vector2 pos)
	{
		// The screen size is set after the menu starts and before the game is created.
		Connection connection = ConnectionTests.StartMenu(platform);
		(Screen.width, Screen.height) = (width, height);
		PlayerPrefs.SetString("GAME_MODE", "GAME_MODE_CUSTOM");
		PlayerPrefs.SetString("CUSTOM_GAME_MODE", "GAME_MODE_CARROTHUNT");
		PlayerPrefs.SetInt("CUSTOM_CH_BOT_COUNT", 0);
		PlayerPrefs.SetString("MAP", "MAP_FALL");
		connection.CreateGameAsServer();
		ConnectionTests.Run(0.2f);
		CarrotHuntTests.RunUntil(connection.game, ActualGame.GamePhase.Warmup);
		connection.game.playerMain.rabbit.pos = pos;
		// 25 s gives the camera time to ease onto the rabbit's new position.
		ConnectionTests.Run(25);
		return connection.game.playerCamera.transform.position;
	}

	private static void Near(Vector3 expected, Vector3 actual)
	{
		// Compares x, y and z separately, within 0.05 each.
		Assert.Equal(new[] { expected.x, expected.y, expected.z }, new[] { actual.x, actual.y, actual.z }, (a, b) => Math.Abs(a - b) < 0.05f);
	}

	[Fact]
	public void TheCameraZoomsAsThePlatformsScreenAllowsAndFollowsTheLocalRabbitWithinTheMapsBorders()
	{
		// On Android at 480x320 the camera centres on the rabbit at z -2.
		Near(new Vector3(12.5f, 7.4f, -2), Camera(RuntimePlatform.Android, 480, 320, new Vector2(12.5f, 7.4f)));
		// Elsewhere 480x320 keeps the default zoom, which shows the map's corner up to its borders.
		Near(new Vector3(-8 + 16 * 0.5f * 1.5f, -5 + 16 * 0.5f, -16), Camera(RuntimePlatform.LinuxEditor, 480, 320, new Vector2(3.5f, 2.4f)));
	}
}
