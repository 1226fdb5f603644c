/*
 * The inventory bar's settings button opens the options menu.
 */
using System.Collections;
using PowerTools;
using PowerTools.Quest;
using static PowerTools.Quest.QuestScript;
using UnityEngine;

public class GuiInventoryBar : GuiScript<GuiInventoryBar>
{
	// Called from script()
	private IEnumerator OnClickBtnSettings(IGuiControl control)
	{
		G.Options.Show();
		yield return E.Break;
	}

}
