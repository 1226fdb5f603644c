/*
 * Scripts the dialog tree between C.Servo and C.Master. Several options use E.FirstOccurrence
 * keys, so a longer exchange plays on the first pick and only a short answer plays later. Option4
 * also checks Globals.KnowsAboutHorse, and Option5 sets Globals.CountJoke and then hides itself.
 * When the tree closes, OnStop takes I.Shard back if Servo holds it, and in every case Master then
 * faces up.
 */
using System.Collections;
using PowerTools;
using PowerTools.Quest;
using PowerScript;

public class DialogWithMaster : DialogTreeScript<DialogWithMaster>
{
	public IEnumerator OnStart()
	{
		yield return E.Break;
	}

	public IEnumerator Option2(IDialogOption option)
	{
		yield return C.Servo.Say("The stones of pain?", 297);
		// True only on the first call with the key "stones". The first pick plays the whole
		// exchange, and every later pick skips to the closing lines.
		if (E.FirstOccurrence("stones"))
		{
			yield return C.Master.Say("It should suffice to find stones that have been used for capital punishment.", 52);
			yield return C.Servo.Say("Lapidation isn't a common method of execution anymore.", 298);
			yield return C.Master.Say("Oh really? What do they use now?", 53);
			yield return C.Servo.Say("The death sentence has been abolished, at least here in Europe.", 299);
			yield return C.Master.Say("Oh boy, we live in dark times.", 54);
			yield return E.WaitSkip(0.5f);
			yield return C.Servo.Say("Ok, but what about the stones?", 300);
		}
		// Played on every pick, either after the first-time block or on its own.
		yield return C.Master.Say("They're stones.", 55);
		yield return E.WaitSkip(0.25f);
		yield return C.Master.Say("Of pain.", 56);
		yield return C.Servo.Say("Right.", 301);
		yield return E.Break;
	}

	public IEnumerator Option3(IDialogOption option)
	{
		yield return C.Servo.Say("The scream of bitter tears?", 302);
		// Same pattern with the key "scream": the long exchange plays once, and then only the
		// closing line plays.
		if (E.FirstOccurrence("scream"))
		{
			yield return C.Master.Say("Ah, the lovely sound of grief.", 57);
			yield return C.Master.Say("Widows usually give the best ones.", 58);
			yield return C.Servo.Say("I fear we're lacking in the widow department, master.", 303);
			yield return C.Master.Say("Can't you go outside and make a new one?", 59);
			yield return C.Servo.Say("I can't leave the manor, master.", 304);
			yield return C.Servo.Say("*Someone* cast a spell to make me their personal slave.", 305);
			yield return C.Servo.Say("As long as they live, I'll be confined.", 306);
			yield return C.Master.Say("Right, right. I forgot.", 60);
			yield return C.Servo.Say("Shall I destroy that someone so I can go around town?", 307);
			yield return C.Master.Say("You know what, I think I'll settle for less.", 61);
		}
		yield return C.Master.Say("Whatever scream comes from bitter tears should be fine.", 62);
		yield return E.Break;
	}

	public IEnumerator OptionBye(IDialogOption option)
	{
		yield return C.Servo.Say("May I take my leave?", 308);
		yield return C.Master.Say("You may go.", 63);
		// Clearing Used keeps the farewell from being marked as chosen, so it looks the same on
		// every visit before Stop closes the tree.
		option.Used = false;
		Stop();
	}

	IEnumerator Option4(IDialogOption option)
	{
		yield return C.Servo.Say("The mane of a black stallion?", 309);
		// The && stops at the flag. When KnowsAboutHorse is true, FirstOccurrence("mane") is never
		// called, so the key stays unused. If the flag is false on the first pick, the directions
		// play. If the flag is later false again and the key is still unused, they can play then.
		if (!Globals.KnowsAboutHorse && E.FirstOccurrence("mane"))
		{
			yield return C.Master.Say("Do you really need help for this?", 64);
			yield return C.Master.Say("It's the most straightforward thing.", 65);
			yield return C.Master.Say("Just cut some hair from my horse.", 66);
			yield return C.Servo.Say("PowerHooves?", 310);
			yield return C.Master.Say("Who else. He's in the stable, as always.", 67);
		}
		else
		{
			// Reached on repeat picks or whenever KnowsAboutHorse is true.
			yield return C.Master.Say("Stallion means horse, in case you didn't know.", 68);
			yield return C.Master.Say("And the mane is its hair.", 69);
			// A separate key, so this follow-up plays only the first time the else branch runs.
			if (E.FirstOccurrence("vocabulary"))
			{
				yield return C.Servo.Say("Why don't you say hair of a black horse then?", 311);
				yield return C.Master.Say("You don't know anything about poetry.", 70);
			}
		}
		yield return E.Break;
	}

	IEnumerator Option5(IDialogOption option)
	{
		yield return C.Servo.Say("Why me?", 312);
		yield return C.Master.Say("Because you're the servant, and I'm the master.", 71);
		yield return C.Master.Say("So you serve, and I...", 72);
		yield return E.WaitSkip(0.25f);
		yield return C.Master.Say("...uh...", 73);
		yield return E.WaitSkip(0.25f);
		yield return C.Master.Say("It sounded better in my head.", 74);
		// The global flag is set only after the whole joke has played, and then the option is
		// hidden for good.
		Globals.CountJoke = true;
		option.OffForever();
		yield return E.Break;
	}

	IEnumerator Option6(IDialogOption option)
	{
		yield return C.Servo.Say("Anything else I can assist you with?", 313);
		yield return C.Master.Say("If you have time, check on the prisoners in the dungeon.", 75);
		yield return E.Break;
	}

	IEnumerator OnStop()
	{
		// Runs when the tree closes. Only if Servo holds I.Shard does Master ask for it: Servo
		// walks to (49, -46), plays ReachMid, hands the shard over and returns.
		if (C.Servo.HasInventory(I.Shard))
		{
			yield return C.Master.Say("Ah, one last thing.", 76);
			yield return C.Master.Say("Give me that piece of mirror.", 77);
			yield return C.Master.Say("I don't want to risk you flashing light in my eyes again.", 78);
			yield return C.Servo.Say("Yes, master.", 314);
			yield return C.Servo.WalkTo(49f, -46f, false);
			yield return E.WaitSkip(0.25f);
			yield return C.Servo.PlayAnimation("ReachMid");
			yield return E.WaitSkip(0.25f);
			// The shard is removed after the reach animation and pause, so it leaves the inventory
			// once the handover has been shown.
			C.Servo.RemoveInventory(I.Shard);
			// Sends Servo back to the room's "Enter" point after the handover.
			yield return C.Servo.WalkTo(Point("Enter"), false);
		}
		// Runs whether or not the shard was taken, turning Master to face up again.
		yield return C.Master.FaceUp(false);
		yield return E.Break;
	}
}
