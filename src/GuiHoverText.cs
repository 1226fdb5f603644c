/*
 * Each frame shows the hovered object's description, hidden while the game is blocked.
 */
using PowerTools;
using PowerTools.Quest;
using UnityEngine;

public class GuiHoverText : GuiScript<GuiHoverText>
{
	private void Update()
	{
		Label("Text").Text = E.GetMouseOverDescription();
		Label("Text").Visible = !E.GetBlocked();
	}
}
