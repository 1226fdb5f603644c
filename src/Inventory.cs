/*
 * Gives the remaining inventory items their look, use and interact responses, most of them one
 * Servo line ending in E.Break. Two items keep state in shared Globals flags. Rolling the die
 * during counting disturbs the counter; the third disturbance ends the count and can start the
 * card game. The teapot reports one of six states built from TeaBoiling, TeaFilled and
 * AddedFlower, and taking the flower sets AddedFlower.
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

public class InventoryDie : InventoryScript<InventoryDie>
{
	IEnumerator OnLookAtInventory (IInventory thisItem)
	{
		yield return C.Servo.Say("It's a normal six-sided die, perfect for games.", 277);
		yield return E.Break;
	}

	/// <summary>
	/// A roll counts as a disturbance only while Counting and DisturbsCounter are both true. The
	/// test is taken once at the start, so the same answer drives the animation before the roll and
	/// the bookkeeping after it.
	/// </summary>
	IEnumerator OnInteractInventory (IInventory thisItem)
	{
		// React to the dice being rolled
        bool reacts = Globals.Counting && Globals.DisturbsCounter;

        if (reacts)
        {
            C.Counter.PlayAnimationBG("Disturbed");
        }

		// roll dice
        int dice = Random.Range(0, 6);
        // Random.Range with int bounds excludes the upper one, so dice runs from 0 to 5, and the
        // sprite and spoken number both use dice + 1. For example, dice = 2 sets AnimGui to Die3
        // and Servo says 3!.
        I.Die.AnimGui = "Die" + (dice + 1);
        switch (dice)
        {
            case 0: yield return C.Servo.Say("1!", 278); break;
            case 1: yield return C.Servo.Say("2!", 279); break;
            case 2: yield return C.Servo.Say("3!", 280); break;
            case 3: yield return C.Servo.Say("4!", 281); break;
            case 4: yield return C.Servo.Say("5!", 282); break;
            case 5: yield return C.Servo.Say("6!", 283); break;
        }

        if (reacts)
        {
            // The count rises only after the roll is announced. The first and second disturbances
            // take the else branch and set timers; the counter concedes only when the count
            // reaches exactly 3.
            Globals.TimesCounterDisturbed++;
            if (Globals.TimesCounterDisturbed == 3)
            {
                // Disturbed for the third time, the counter gives up
				yield return C.Counter.Say("That's just great. Now I lost count.", 16);
                yield return C.Counter.Say("You know what, Neil? I concede. You won.", 17);

                // Clearing Counting makes the reacts test fail on later rolls for as long as it
                // stays false.
                Globals.Counting = false;

                yield return C.Stacker.Say("I told you I had more points.", 21);
                yield return C.Stacker.Say("Had you been less stubborn, you could have spared yourself some time.", 22);
                yield return C.Counter.Say("It's not like I have anywhere to go.", 18);

				// The card game is started here only if WonStacking is already set; otherwise the
				// concession dialogue is the whole outcome.
				if (Globals.WonStacking)
				{
					// Start the card game
					yield return E.WaitFor(() => Globals.StartCardGame(), true);
				}
			}
			else
            {
                // Start a timer to regain count
                E.SetTimer("RegainCount", 6f);
                // Two timers start, one named RegainCount at six seconds and one named after
                // Globals.Number at 0.2 seconds.
                E.SetTimer(Globals.Number, 0.2f);
            }
        }

        yield return E.ConsumeEvent;
    }

	IEnumerator OnUseInvInventory (IInventory thisItem, IInventory item)
	{
		yield return E.Break;
	}

}

public class InventoryFlower : InventoryScript<InventoryFlower>
{
	IEnumerator OnLookAtInventory (IInventory thisItem)
	{
		yield return C.Servo.Say("Some taraxacum leaves I picked up from the yard.", 275);
		yield return E.Break;
	}

}

public class InventoryHook : InventoryScript<InventoryHook>
{
	IEnumerator OnLookAtInventory (IInventory thisItem)
	{
		yield return C.Servo.Say("A spring I stretched into a rod.", 296);
		yield return E.Break;
	}

}

public class InventoryHooves : InventoryScript<InventoryHooves>
{
	IEnumerator OnLookAtInventory (IInventory thisItem)
	{
		yield return C.Servo.Say("Not so power anymore.", 266);
		yield return E.Break;
	}

	IEnumerator OnUseInvInventory (IInventory thisItem, IInventory item)
	{
		yield return E.Break;
	}

}

public class InventoryIron : InventoryScript<InventoryIron>
{
	IEnumerator OnLookAtInventory (IInventory thisItem)
	{
		yield return C.Servo.Say("It's a hot iron that Carla uses to have fun with the prisoners.", 288);
		yield return E.Break;
	}

}

public class InventoryPlate : InventoryScript<InventoryPlate>
{
	IEnumerator OnUseInvInventory (IInventory thisItem, IInventory item)
	{
		// Using the iron on the plate only draws a refusal; both items stay in the inventory.
		if(item == I.Iron)
		{
			yield return C.Servo.Say("This would melt the plate.", 289);
		}
		yield return E.Break;
	}

	IEnumerator OnLookAtInventory (IInventory thisItem)
	{
		yield return C.Servo.Say("A tin plate.", 290);
		yield return E.Break;
	}

}

public class InventoryPot : InventoryScript<InventoryPot>
{
	IEnumerator OnUseInvInventory (IInventory thisItem, IInventory item)
	{
		// The hooves and the skull get the same refusal and both stay in the inventory; any other
		// item gets no line.
		if (item == I.Hooves || item == I.Skull)
			yield return C.Servo.Say("I only add ingredients to the soup when the pot is over the fire.", 294);
		yield return E.Break;
	}

	IEnumerator OnLookAtInventory (IInventory thisItem)
	{
		yield return C.Servo.Say("It's the copper pot I use to boil water.", 295);
		yield return E.Break;
	}

	IEnumerator OnInteractInventory (IInventory thisItem)
	{
		yield return E.Break;
	}

}

public class InventorySieve : InventoryScript<InventorySieve>
{
	IEnumerator OnLookAtInventory (IInventory thisItem)
	{
		yield return C.Servo.Say("A tin plate with various punctures.", 292);
		yield return E.Break;
	}

}

public class InventorySkull : InventoryScript<InventorySkull>
{
	IEnumerator OnLookAtInventory (IInventory thisItem)
	{
		yield return C.Servo.Say("PowerHooves' head is creepier than usual.", 264);
		yield return E.Break;
	}

	IEnumerator OnUseInvInventory (IInventory thisItem, IInventory item)
	{
		if(item == I.Flower)
		{
			yield return C.Servo.Say("He wouldn't eat them when he was alive, let alone now.", 265);
		}
		yield return E.Break;
	}

}

public class InventoryStones : InventoryScript<InventoryStones>
{
	IEnumerator OnLookAtInventory (IInventory thisItem)
	{
		yield return C.Servo.Say("My kidney stones. It hurts just by looking at them.", 293);
		yield return E.Break;
	}

}

public class InventoryTeapot : InventoryScript<InventoryTeapot>
{
	/// <summary>
	/// TeaBoiling is checked before TeaFilled, so a boiling teapot reports boiling whatever
	/// TeaFilled holds, and within each state AddedFlower picks the flower variant. For example,
	/// TeaBoiling false, TeaFilled true and AddedFlower true gives "A dandelion is immersed
	/// inside."
	/// </summary>
	IEnumerator OnLookAtInventory (IInventory thisItem)
	{
		yield return C.Servo.Say("It's a teapot that screams instead of whistling.", 267);
		if (Globals.TeaBoiling)
		{
			if (Globals.AddedFlower) yield return C.Servo.Say("It contains a dandelion infusion.", 268);
			else yield return C.Servo.Say ("It's boiling.", 269); 
		}
		else if (Globals.TeaFilled)
		{
			if (Globals.AddedFlower) yield return C.Servo.Say("A dandelion is immersed inside.", 270);
			else yield return C.Servo.Say ("It's filled with water.", 271);
		}
		else
		{
			if (Globals.AddedFlower) yield return C.Servo.Say ("I put a dandelion inside.", 272);
			else yield return C.Servo.Say ("It's empty.", 273);
		}
		yield return E.Break;
	}

	IEnumerator OnUseInvInventory (IInventory thisItem, IInventory item)
	{
		if (item == I.Flower) {
			// The flag is set and the flower removed before Servo speaks, so the look-at text
			// already shows the flower, and the flower can be added only once because it leaves
			// the inventory.
			Globals.AddedFlower = true;
			C.Servo.RemoveInventory(I.Flower);
			yield return C.Servo.Say ("Maybe this will make a nice infusion.", 274);
		}
		yield return E.Break;
	}

	IEnumerator OnInteractInventory (IInventory thisItem)
	{
		yield return E.Break;
	}

}
