/*
 * Defines inventory scripts that give each item its look-at response, a single Servo line followed
 * by E.Break. The pawns script also handles using the glue on the pawns: it turns the two items
 * into one glued-pawns item. The other use-item handler shown takes no action.
 */
#pragma warning disable 0219
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using PowerTools;
using PowerTools.Quest;

using static PowerTools.Quest.AngleUtils;
using static PowerTools.Quest.PowerQuest;
using static PowerTools.Quest.QuestText;

public class InventoryGlue : InventoryScript<InventoryGlue>
{
	IEnumerator OnLookAtInventory (IInventory thisItem)
	{
		yield return C.Servo.Say("Finally a good use for a horse.", 291);
		yield return E.Break;
	}

}

public class InventoryKnight : InventoryScript<InventoryKnight>
{
	IEnumerator OnLookAtInventory (IInventory thisItem)
	{
		yield return C.Servo.Say("It's a horse, not a knight.", 286);
		yield return E.Break;
	}

}

public class InventoryPaperweight : InventoryScript<InventoryPaperweight>
{
	public IEnumerator OnLookAtInventory (IInventory thisItem)
	{
		yield return C.Servo.Say("It's just a paperweight.", 261);
		yield return E.Break;
	}

	IEnumerator OnUseInvInventory (IInventory thisItem, IInventory item)
	{
		yield return E.Break;
	}

}

public class InventoryPawns : InventoryScript<InventoryPawns>
{
	/// <summary>
	/// Only the glue triggers the combination. Any other item used on the pawns falls through to
	/// E.Break, with no line spoken and no change to the inventory.
	/// </summary>
	IEnumerator OnUseInvInventory (IInventory thisItem, IInventory item)
	{
		if(item == I.Glue)
		{
			yield return C.Servo.Say("This will make it easier.", 284);
			// Both ingredients are removed before the combined item is added, so the glued pawns
			// replace the glue and pawns rather than joining them.
			C.Servo.RemoveInventory(I.Glue);
			C.Servo.RemoveInventory(I.Pawns);
			C.Servo.AddInventory(I.PawnsGlued);
		}
		yield return E.Break;
	}

	IEnumerator OnLookAtInventory (IInventory thisItem)
	{
		yield return C.Servo.Say("Pawns are small and powerless. Like me.", 285);
		yield return E.Break;
	}

}

public class InventoryPawnsGlued : InventoryScript<InventoryPawnsGlued>
{
	IEnumerator OnLookAtInventory (IInventory thisItem)
	{
		yield return C.Servo.Say("Sticky pawns.", 287);
		yield return E.Break;
	}

}

public class InventoryShard : InventoryScript<InventoryShard>
{
	IEnumerator OnLookAtInventory (IInventory thisItem)
	{
		yield return C.Servo.Say("I'm looking good today!", 262);
		yield return E.Break;
	}

}

public class InventorySpring : InventoryScript<InventorySpring>
{
	IEnumerator OnLookAtInventory (IInventory thisItem)
	{
		yield return C.Servo.Say("The only thing I could salvage from the clock.", 263);
		yield return E.Break;
	}

}

public class InventoryVentriBook : InventoryScript<InventoryVentriBook>
{
	IEnumerator OnLookAtInventory (IInventory thisItem)
	{
		yield return C.Servo.Say("An easy guide to learn ventriloquism.", 276);
		yield return E.Break;
	}

}
