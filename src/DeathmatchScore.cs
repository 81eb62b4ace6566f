using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The HUD's deathmatch score: in Deathmatch, a displayer per player showing its points in its UI
/// color, removed when the player leaves.
/// </summary>
public class DeathmatchScore : MonoBehaviour
{
	public Dictionary<int, SpriteText> displayers = new Dictionary<int, SpriteText>();

	private void Update()
	{
		ActualGame game = (ActualGame)GameIF.GetGame();
		if (!(game.rules is Deathmatch))
		{
			return;
		}
		foreach (Player p in game.playerList)
		{
			if (!displayers.TryGetValue(p.playerID, out SpriteText text))
			{
				GameObject displayer = new GameObject("Score_" + p.playerID);
				displayer.transform.parent = transform;
				text = displayers[p.playerID] = displayer.AddComponent<SpriteText>();
				text.SetColor(p.UIColor);
			}
			if (text.Text != p.deathmatchPoints.ToString())
			{
				text.Text = p.deathmatchPoints.ToString();
			}
		}
	}

	public void RemoveDisplayer(int playerID)
	{
		if (displayers.Remove(playerID, out SpriteText text))
		{
			Destroy(text.gameObject);
		}
	}
}
