using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class ConnectionTests
{
	/// <summary>
	/// The menu, loaded as the start loads it on the platform given.
	/// </summary>
	public static Connection StartMenu(RuntimePlatform platform = RuntimePlatform.LinuxEditor)
	{
		Engine.Reset();
		Application.platform = platform;
		Scenes.Register();
		Engine.Load("StartMenu");
		return Connection.GetConnection();
	}

	public static void Run(float seconds)
	{
		for (float t = 0; t < seconds; t += Program.FRAME)
		{
			Engine.Step(Program.FRAME);
		}
	}

	[Theory]
	[InlineData(0, "--menu")]
	[InlineData(2, "--pref", "UPGRADED=1")]
	public void TheStartRunsForTheSecondsGivenAndRefusesTheUpgradedKey(int exitCode, params string[] args)
	{
		Assert.Equal(exitCode, Program.Main(args.Concat(new[] { "--seconds", "0.5" }).ToArray()));
	}

	[Fact]
	public void SecondConnectionRemovesItselfAndTheFirstSurvivesLoadLevel()
	{
		Connection first = StartMenu();
		Assert.Equal(ScreenOrientation.LandscapeLeft, Screen.orientation);
		first.name = "First connection";
		first.LoadLevel("StartMenu");
		Input.deviceOrientation = DeviceOrientation.LandscapeRight;
		Run(0.1f);
		Assert.True(first);
		Assert.Same(first, Connection.GetConnection());
		Assert.Null(GameObject.Find("Connection"));
		Assert.NotNull(GameObject.Find("StartMenu"));
		Assert.Equal(ScreenOrientation.LandscapeRight, Screen.orientation);
	}

	[Fact]
	public void HudMessagesShiftDownAndClearAfterFiveSeconds()
	{
		Connection connection = StartMenu();
		Run(1);
		connection.DisplayHudMessage("first", Color.white);
		Run(2);
		connection.DisplayHudMessage("second", Color.red);
		Assert.Equal(new[] { "second", "first", "" }, new[] { connection.joinLeaveMessages[0].Text, connection.joinLeaveMessages[1].Text, connection.joinLeaveMessages[2].Text });
		Assert.Equal(Color.red, connection.joinLeaveMessages[0].color);
		Assert.Equal(Color.white, connection.joinLeaveMessages[1].color);
		Run(3.5f);
		Assert.Equal("second", connection.joinLeaveMessages[0].Text);
		Assert.Equal("", connection.joinLeaveMessages[1].Text);
		Run(2);
		Assert.Equal("", connection.joinLeaveMessages[0].Text);
	}
}
