using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The HUD's marks of the players' rabbits: each player's name in its UI color over its rabbit,
/// hidden while it has none, removed when the player leaves.
/// </summary>
public class PlayerIndicator : MonoBehaviour
{
	public Dictionary<Player, SpriteText> marks = new Dictionary<Player, SpriteText>();

	private void Update()
	{
		foreach (Player p in GameIF.GetGame().playerList)
		{
			SpriteText mark;
			if (!marks.TryGetValue(p, out mark))
			{
				mark = marks[p] = new GameObject("Indicator_" + p.playerID).AddComponent<SpriteText>();
				mark.transform.parent = transform;
				mark.Text = p.name;
				mark.SetColor(p.UIColor);
			}
			mark.gameObject.active = p.rabbit;
			mark.transform.position = p.GetPos() + new Vector2(0, 1);
		}
	}

	public void RemovePlayer(Player player)
	{
		SpriteText mark;
		if (marks.Remove(player, out mark))
		{
			Destroy(mark.gameObject);
		}
	}
}
