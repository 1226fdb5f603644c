/*
 * Runs a dungeon room in a PowerQuest adventure: where Servo appears on entry, a first-visit
 * exchange, and the responses to looking at, interacting with, or using items on the room's props,
 * characters and hotspots. Each handler is a coroutine, and most of them walk to and face what was
 * clicked, play some lines and end with E.Break. Shared state lives in Globals flags (Counting,
 * Playing, Stacking, WonStacking, DisturbsCounter, TimesCounterDisturbed) and in named timers. The
 * Disturb region, NewNumber and UpdateBlocking work together to make Counter call out random
 * numbers every five seconds while Servo stands in the region and counting is on. Several puzzles
 * swap items: Plate becomes Sieve at the maiden, Spring becomes Hook at the wheel, and glued pawns
 * win the stacking game.
 */
using System;
using System.Collections;
using UnityEngine;
using PowerScript;
using PowerTools;
using PowerTools.Quest;
using PowerTools.QuestGui;
using static PowerTools.Quest.QuestUtils;
using static PowerTools.Quest.PowerQuest;

/// <summary>
/// Handler names follow PowerQuest's On&lt;Verb&gt;&lt;Kind&gt;&lt;Name&gt; pattern, which is how
/// the engine binds each method to its prop, hotspot, character or region, so renaming one unhooks
/// it from the room.
/// </summary>
public class RoomDungeon : RoomScript<RoomDungeon>
{
	/// <summary>
	/// This runs before the fade-in, so Servo is already standing at the "Enter" point and facing
	/// right when the room becomes visible.
	/// </summary>
	void OnEnterRoom()
	{
		C.Servo.SetPosition(Point("Enter"), eFace.Right);
	}

	/// <summary>
	/// Music starts on every visit, but the Boia/Servo exchange plays only on the first visit,
	/// after a half-second pause the player can skip.
	/// </summary>
	IEnumerator OnEnterRoomAfterFade()
	{
		SystemAudio.PlayMusic("dungeon");

		if (FirstTimeVisited)
		{
			yield return E.WaitSkip(0.5f);

			yield return C.Boia.Say("Oh, look who came to visit us.", 0);
			yield return C.Servo.Face(C.Boia, false);
			yield return C.Boia.Say("The master's right hand.", 1);
			yield return C.Servo.Say("Hi, Carla.", 214);
			yield return C.Servo.Say("Why does it always sound sarcastic when people call me that?", 215);
			yield return C.Boia.Say("Because it's the hand he uses to wipe.", 2);
			yield return C.Servo.Say("He's a vampire.", 216);
			yield return C.Servo.Say("He doesn't wipe, as he doesn't go to the bathroom.", 217);
			yield return C.Boia.Say("That makes you even more useless then.", 3);
		}
		yield return E.Break;
	}

	/// <summary>
	/// Servo asks for the iron and plays the reach animation; the prop is then hidden and the Iron
	/// added to the inventory, so the prop disappears at the end of the reach.
	/// </summary>
	IEnumerator OnInteractPropIron(IProp prop)
	{
		yield return C.WalkToClicked();
		yield return C.FaceClicked();
		yield return C.Servo.Face(C.Boia, false);
		yield return C.Servo.Say("Hey Carla, can I have your iron?", 218);
		yield return C.Boia.Say("Hmm... did I already brand the prisoners today?", 4);
		// SayBG does not block, so Stacker's "Yes!" plays at the same time as Counter's, and the
		// script waits only for Counter to finish.
		C.Stacker.SayBG("Yes!", 0);
		yield return C.Counter.Say("Yes!", 0);
		yield return C.Boia.Say("I guess you can, then.", 5);
		yield return C.Servo.Say("Thanks.", 219);
		yield return C.Servo.Face(Prop("Iron"), false);
		SystemAudio.Play("pickup");
		yield return C.Servo.PlayAnimation("ReachMid");
		Prop("Iron").Hide();
		C.Servo.AddInventory(I.Iron);
		yield return E.Break;
	}

	/// <summary>
	/// The whole handler is skipped unless Globals.Counting is set. When Servo enters, it marks the
	/// counter as disturbed, resets the disturbance count and calls NewNumber at once, which also
	/// starts the Number timer that UpdateBlocking polls.
	/// </summary>
	IEnumerator OnEnterRegionDisturb(IRegion region, ICharacter character)
	{
		// yield break leaves before the final E.Break, so nothing at all happens while counting is
		// off.
		if (!Globals.Counting) yield break;

		// Only Servo counts; other characters crossing the region change nothing.
		if (character == C.Servo)
		{
			Globals.DisturbsCounter = true;
			Globals.TimesCounterDisturbed = 0;
			NewNumber();
		}
		yield return E.Break;
	}

	/// <summary>
	/// Unlike entering, leaving does not check Counting, so stepping out always clears
	/// DisturbsCounter and zeroes the count, even if counting ended in the meantime.
	/// </summary>
	IEnumerator OnExitRegionDisturb(IRegion region, ICharacter character)
	{
		if (character == C.Servo)
		{
			Globals.DisturbsCounter = false;
			Globals.TimesCounterDisturbed = 0;
		}
		yield return E.Break;
	}

	/// <summary>
	/// The branches are checked in order: Counting wins over Playing. For example, with Counting
	/// and Playing both true, Servo gives the "obsessed with numbers" line, not the game line.
	/// </summary>
	IEnumerator OnLookAtCharacterCounter(ICharacter character)
	{
		yield return C.WalkToClicked();
		yield return C.FaceClicked();

		if (Globals.Counting)
		{
			yield return C.Servo.Say("He seems obsessed with numbers.", 220);
			yield return C.Stacker.Say("He's trying to count his points from our last card game.", 1);
			yield return C.Stacker.Say("He thinks he won. But he didn't.", 2);
		}
		else if (!Globals.Playing)
		{
			yield return C.Servo.Say("He looks bored.", 221);
		}
		else
		{
			yield return C.Servo.Say("He's concentrating on his game.", 222);
		}
		yield return E.Break;
	}

	/// <summary>
	/// Uses the same priority as the look handler: counting first, then not playing, then the
	/// in-game reply with Stacker's jab.
	/// </summary>
	IEnumerator OnInteractCharacterCounter(ICharacter character)
	{
		yield return C.WalkToClicked();
		yield return C.FaceClicked();

		yield return C.Servo.Say("How's it going?", 223);

		if (Globals.Counting)
		{
			yield return C.Counter.Say("Hush, I'm trying to count here.", 1);
		}
		else if (!Globals.Playing)
		{
			yield return C.Counter.Say("I had better days, to be honest.", 2);
		}
		else
		{
			yield return C.Counter.Say("I can't tell you, or Neil will know what I have.", 3);
			yield return C.Stacker.Say("Coward.", 3);
		}
		yield return E.Break;
	}

	/// <summary>
	/// Random.Range with integer bounds excludes the upper bound, so it yields 0 through 9 and
	/// every one of the ten cases can be hit. For example, a roll of 2 gives "42...". SayBG leaves
	/// the player free to move. The timer named by Globals.Number is then restarted at 5 seconds,
	/// and that restart is what keeps the number cycle going.
	/// </summary>
	public void NewNumber()
	{
		switch (UnityEngine.Random.Range(0, 10))
		{
			case 0: C.Counter.SayBG("33...", 4); break;
			case 1: C.Counter.SayBG("17...", 5); break;
			case 2: C.Counter.SayBG("42...", 6); break;
			case 3: C.Counter.SayBG("8...", 7); break;
			case 4: C.Counter.SayBG("3...", 8); break;
			case 5: C.Counter.SayBG("7...", 9); break;
			case 6: C.Counter.SayBG("30...", 10); break;
			case 7: C.Counter.SayBG("12...", 11); break;
			case 8: C.Counter.SayBG("51...", 12); break;
			case 9: C.Counter.SayBG("70...", 13); break;
		}

		E.SetTimer(Globals.Number, 5);
	}

	/// <summary>
	/// While counting is on and Servo is in the region, the expired Number timer triggers
	/// NewNumber, which restarts the timer, so a new number comes roughly every 5 seconds. Once
	/// DisturbsCounter is cleared, the expired timer is ignored and the cycle stops.
	/// </summary>
	IEnumerator UpdateBlocking()
	{
		if (E.GetTimerExpired(Globals.Number) && Globals.Counting && Globals.DisturbsCounter)
		{
			NewNumber();
		}
		yield return E.Break;
	}

	/// <summary>
	/// Whenever the timer named "RegainCount" reports expired, the disturbance count goes back to
	/// zero, independent of the region handlers.
	/// </summary>
	void Update()
	{
		if (E.GetTimerExpired("RegainCount"))
		{
			Globals.TimesCounterDisturbed = 0;
		}
	}

	IEnumerator OnLookAtPropChess(IProp prop)
	{
		yield return C.WalkToClicked();
		yield return C.FaceClicked();

		yield return C.Servo.Say("Oh, so this is where the chess pieces went.", 224);
		yield return E.Break;
	}

	/// <summary>
	/// If the card game is not running, the handler waits for the Globals.AskPieces sequence to
	/// finish. During the game, Servo gets the Knight and the Chess prop is hidden.
	/// </summary>
	IEnumerator OnInteractPropChess(IProp prop)
	{
		yield return C.WalkToClicked();
		yield return C.FaceClicked();

		if (!Globals.Playing)
		{
			// The lambda hands E.WaitFor the coroutine returned by Globals.AskPieces, so this
			// handler resumes only after that sequence has run.
			yield return E.WaitFor(() => Globals.AskPieces(), true);
		}
		else
		{
			yield return C.Servo.Say("Can I have the pieces now?", 225);
			yield return C.Stacker.Say("Sure.", 4);
			yield return C.Servo.PlayAnimation("ReachMid");
			C.Servo.AddInventory(I.Knight);
			Prop("Chess").Hide();
			yield return C.Servo.FaceLeft(false);
			yield return C.Servo.Say("I'll keep the knight and bring all the other pieces on the board eventually.", 226);
		}
		yield return E.Break;
	}

	/// <summary>
	/// While stacking, Stacker's reply depends on WonStacking, which the glued-pawns win sets.
	/// Otherwise Servo just remarks on the card game.
	/// </summary>
	IEnumerator OnLookAtCharacterStacker(ICharacter character)
	{
		yield return C.WalkToClicked();
		yield return C.FaceClicked();

		if (Globals.Stacking)
		{
			yield return C.Servo.Say("He's obsessively trying to stack those knights.", 227);
			if (Globals.WonStacking)
			{
				yield return C.Stacker.Say("I'm just passing time. You're the stacking king now.", 5);
			}
			else
			{
				yield return C.Stacker.Say("I have to beat my personal best!", 6);
			}
		}
		else
		{
			yield return C.Servo.Say("He's playing cards.", 228);
		}
		yield return E.Break;
	}

	/// <summary>
	/// D.WithPrisoner.Start is not yielded, so the handler reaches E.Break straight after launching
	/// the dialog; during the card game the dialog is never offered.
	/// </summary>
	IEnumerator OnInteractCharacterStacker(ICharacter character)
	{
		yield return C.WalkToClicked();
		yield return C.FaceClicked();

		if (Globals.Playing) 
		{
			yield return C.Servo.Say("I'll leave him alone.", 229);
		}
		else
		{
			D.WithPrisoner.Start();
		}
		yield return E.Break;
	}

	/// <summary>
	/// Each item gets its own branch. Plain Pawns always fail and stay in the inventory, so the
	/// attempt can be repeated. PawnsGlued wins, is consumed, and may start the card game. Iron and
	/// Flower draw Boia's reply even though they are used on Stacker, and any other item gets
	/// Servo's refusal.
	/// </summary>
	IEnumerator OnUseInvCharacterStacker(ICharacter character, IInventory item)
	{
		if (item == I.Pawns)
		{
			yield return C.WalkToClicked();
			yield return C.FaceClicked();

			yield return C.Stacker.Say("Ready to stack? Show me what you got.", 7);

			// Show stack
			Prop("Stack").Show();
			// The Stack prop is shown only for the length of the attempt: it appears just before
			// the animation and is hidden again after Stacker reacts.
			yield return Prop("Stack").PlayAnimation("stackFail");
			yield return E.WaitSkip(0.5f);

			yield return C.Stacker.Say("Aww, too bad.", 8);

			// Hide stack
			Prop("Stack").Hide();
		}
		else if (item == I.PawnsGlued)
		{
			yield return C.WalkToClicked();
			yield return C.FaceClicked();

			yield return C.Stacker.Say("You look very confident. Show me what you got.", 9);

			// Show stack
			Prop("Stack").Show();
			yield return Prop("Stack").PlayAnimation("stackWin");
			yield return E.WaitSkip(0.5f);

			yield return C.Stacker.Say("This is incredible.", 10);

			// The flag is set before Stacker's closing lines, so looking at him afterwards gives
			// the "stacking king" reply.
			Globals.WonStacking = true;

			yield return C.Stacker.Say("You're the king of stacking!", 11);
			yield return C.Stacker.Say("I guess I can stop being obsessed with it now.", 12);

			// The card game starts here only if Counter has stopped counting. Otherwise Stacker
			// just says that Counter (Gary) still has to give up his own obsession.
			if (!Globals.Counting)
			{
				yield return E.WaitFor(() => Globals.StartCardGame(), true);
			}
			else
			{
				yield return C.Stacker.Say("Now, if only Gary would give up his obsession too...", 13);
			}

			// Hide stack
			Prop("Stack").Hide();
			// Only the win path takes the glued pawns, and only after the Stack prop is hidden
			// again.
			C.Servo.RemoveInventory(I.PawnsGlued);
		}
		else if (item == I.Iron)
		{
			yield return C.WalkToClicked();
			yield return C.FaceClicked();
			yield return C.Boia.Say("Hey, that's my job!", 6);
		}
		else if (item == I.Knight)
		{
			yield return C.WalkToClicked();
			yield return C.FaceClicked();
			yield return C.Stacker.Say("You can keep it. Stacking is a thing of the past for me.", 14);
		}
		else if (item == I.Flower)
		{
			yield return C.WalkToClicked();
			yield return C.FaceClicked();
			yield return C.Boia.Say("Please don't feed the prisoners.", 7);
		}
		else
		{
			yield return C.WalkToClicked();
			yield return C.FaceClicked();
			yield return C.Servo.Say("I don't think he'll be interested.", 230);
		}
		yield return E.Break;
	}

	/// <summary>
	/// Using either pawn item on the board forwards to the Stacker handler with C.Stacker as the
	/// character, so the board and Stacker lead to the same stacking attempt. Other items do
	/// nothing.
	/// </summary>
	IEnumerator OnUseInvPropChess(IProp prop, IInventory item)
	{
		if (item == I.Pawns || item == I.PawnsGlued)
		{
			yield return C.WalkToClicked();
			yield return C.FaceClicked();
			yield return E.WaitFor(() => OnUseInvCharacterStacker(C.Stacker, item), true);
		}
		yield return E.Break;
	}

	/// <summary>
	/// GetEverHadInventory stays true once Servo has held the Die, even after using it, so only one
	/// die is ever handed out.
	/// </summary>
	IEnumerator OnInteractPropChest(IProp prop)
	{
		yield return C.WalkToClicked();
		yield return C.FaceClicked();

		if (!C.Servo.GetEverHadInventory(I.Die))
		{
			yield return C.Servo.Say("Can I have some games too?", 231);
			yield return C.Boia.Say("Are you a prisoner?", 8);
			yield return C.Servo.Say("Does being cursed by the master and forced to serve him for eternity count?", 232);
			yield return C.Boia.Say("It does, actually.", 9);
			yield return C.Boia.Say("You can have one die.", 10);
			SystemAudio.Play("pickup");
			yield return C.Servo.PlayAnimation("ReachMid");
			C.Servo.AddInventory(I.Die);
		}
		else
		{
			yield return C.Boia.Say("Stay away, you already had your part.", 11);
		}
		yield return E.Break;
	}

	/// <summary>
	/// E.FirstOccurrence returns true the first time it is called with a given key, so the long
	/// "whygames" exchange plays once, and the short description plays after that.
	/// </summary>
	IEnumerator OnLookAtPropChest(IProp prop)
	{
		yield return C.WalkToClicked();
		yield return C.FaceClicked();

		// Why games
		if (E.FirstOccurrence("whygames"))
		{
			yield return C.Servo.Say("What's with the chest of games?", 233);
			yield return C.Boia.Say("It's for our new well-being program.", 12);
			yield return C.Boia.Say("Studies show that farm prisoners taste better if treated well.", 13);
			yield return C.Boia.Say("And the master wants the best for his meals.", 14);
			yield return C.Servo.Say("Could you just not torture them?", 234);
			yield return C.Boia.Say("And where would they get the adrenaline?", 15);
			yield return C.Boia.Say("It's almost like you never tasted fresh blood.", 16);
			yield return C.Servo.Say("I haven't. I'm human.", 235);
			yield return C.Boia.Say("I am too, what's your point?", 17);
		}
		else
		{
			yield return C.Servo.Say("It's a chest with various games, for the prisoners.", 236);
		}
		yield return E.Break;
	}

	IEnumerator OnInteractPropMaiden(IProp prop)
	{
		yield return C.WalkToClicked();
		yield return C.FaceClicked();

		yield return C.Servo.Say("I like my current amount of holes, thanks.", 237);
		yield return E.Break;
	}

	IEnumerator OnLookAtPropMaiden(IProp prop)
	{
		yield return C.WalkToClicked();
		yield return C.FaceClicked();

		yield return C.Servo.Say("You know, there's no actual evidence that these were used for torture.", 238);
		yield return C.Boia.Say("What are you talking about? You saw me use it with your own eyes!", 18);
		yield return E.Break;
	}

	/// <summary>
	/// The Plate turns the maiden into a sieve maker. Each stage plays Servo's reach, then swaps
	/// the maiden's animation: plate placed, closed, opened with the sieve, and back to the plain
	/// maiden. Plate is then swapped for Sieve. The Pot gets a refusal, and any other item does
	/// nothing.
	/// </summary>
	IEnumerator OnUseInvPropMaiden(IProp prop, IInventory item)
	{
		if (item == I.Plate)
		{
			yield return C.WalkToClicked();
			yield return C.FaceClicked();

			yield return E.WaitSkip(0.5f);
			SystemAudio.Play("pickup");
			yield return C.Servo.PlayAnimation("ReachMid");
			Prop("Maiden").Animation = "maidenplate";

			yield return E.WaitSkip(1f);

			SystemAudio.Play("maidenclose");
			yield return C.Servo.PlayAnimation("ReachMid");
			Prop("Maiden").Animation = "maiden_c";

			yield return E.WaitSkip(1.5f);

			SystemAudio.Play("maidenopen");
			yield return C.Servo.PlayAnimation("ReachMid");
			Prop("Maiden").Animation = "maidensieve";

			yield return E.WaitSkip(1f);

			SystemAudio.Play("pickup");
			yield return C.Servo.PlayAnimation("ReachMid");
			// Resetting the animation to "maiden" leaves the prop looking as it did before the
			// plate was used.
			Prop("Maiden").Animation = "maiden";

			C.Servo.RemoveInventory(I.Plate);
			C.Servo.AddInventory(I.Sieve);
		}
		else if (item == I.Pot)
		{
			yield return C.WalkToClicked();
			yield return C.FaceClicked();
			yield return C.Servo.Say("The pot is too thick to be punctured.", 239);
		}
		yield return E.Break;
	}

	IEnumerator OnLookAtPropPlate(IProp prop)
	{
		yield return C.WalkToClicked();
		yield return C.FaceClicked();

		yield return C.Servo.Say("It's a very clean plate.", 240);
		yield return C.Stacker.Say("It's because Carla serves us food on the ground.", 15);
		yield return C.Stacker.Say("The plate is just for decoration.", 16);
		yield return E.Break;
	}

	/// <summary>
	/// Using any item on the plate does nothing: no walk and no line, only E.Break.
	/// </summary>
	IEnumerator OnUseInvPropPlate(IProp prop, IInventory item)
	{
		yield return E.Break;
	}

	IEnumerator OnInteractPropPlate(IProp prop)
	{
		yield return C.WalkToClicked();
		yield return C.FaceClicked();

		yield return C.Servo.Say("Mind if I take it?", 241);
		yield return C.Stacker.Say("Please do.", 17);
		SystemAudio.Play("pickup");
		yield return C.Servo.PlayAnimation("ReachMid");
		Prop("Plate").Hide();
		C.Servo.AddInventory(I.Plate);
		yield return E.Break;
	}

	IEnumerator OnLookAtPropWheel(IProp prop)
	{
		yield return C.WalkToClicked();
		yield return C.FaceClicked();

		yield return C.Boia.Say("Want to try it? You might gain a few centimeters.", 19);
		yield return C.Servo.FaceLeft(false);
		yield return C.Servo.Say("I'm happy with my current height, thanks.", 242);
		yield return E.Break;
	}

	/// <summary>
	/// Servo is hidden while the wheel plays "turnw" and shown again once it finishes, after which
	/// Boia comments.
	/// </summary>
	IEnumerator OnInteractPropWheel(IProp prop)
	{
		yield return C.WalkToClicked();
		yield return C.FaceClicked();

		C.Servo.Hide();
		SystemAudio.Play("rack1");
		yield return Prop("Wheel").PlayAnimation("turnw");
		C.Servo.Show();

		yield return C.Boia.Say("It's not fun if you don't strap anything to it.", 20);
		yield return E.Break;
	}

	/// <summary>
	/// Only the Spring works here. The wheel's animation goes wheel2, then springwheel played
	/// through, then wheel3 and back to wheel, and in the end the Spring is swapped for a Hook.
	/// </summary>
	IEnumerator OnUseInvPropWheel(IProp prop, IInventory item)
	{
		if (item == I.Spring)
		{
			yield return C.WalkToClicked();
			yield return C.FaceClicked();

			yield return E.WaitSkip(0.25f);

			// The fixed room position (-40, -43) is used both for fitting the spring and for
			// taking the hook, so Servo reaches the wheel from the same spot both times.
			yield return C.Servo.WalkTo(-40f, -43f, false);
			yield return C.Servo.FaceUp(false);
			SystemAudio.Play("pickup");
			yield return C.Servo.PlayAnimation("ReachMid");
			Prop("Wheel").Animation = "wheel2";

			yield return E.WaitSkip(0.5f);
			yield return C.WalkToClicked();
			yield return C.Servo.FaceUp(false);

			yield return E.WaitSkip(0.5f);

			C.Servo.Hide();
			SystemAudio.Play("rack2");
			yield return Prop("Wheel").PlayAnimation("springwheel");
			Prop("Wheel").Animation = "wheel3";
			C.Servo.Show();

			yield return E.WaitSkip(0.5f);
			yield return C.Servo.WalkTo(-40f, -43f, false);
			yield return C.Servo.FaceUp(false);

			SystemAudio.Play("pickup");
			yield return C.Servo.PlayAnimation("ReachMid");
			Prop("Wheel").Animation = "wheel";

			C.Servo.RemoveInventory(I.Spring);
			C.Servo.AddInventory(I.Hook);
		}
		yield return E.Break;
	}

	IEnumerator OnInteractPropGuillotine(IProp prop)
	{
		yield return C.WalkToClicked();
		yield return C.FaceClicked();

		yield return C.Servo.Say("No, I fear I might cut off one of my limbs.", 244);
		yield return C.Boia.Say("But that's the fun part!", 21);
		yield return E.Break;
	}

	/// <summary>
	/// Walking to the hall hotspot and facing it comes before E.ChangeRoom, so the room switch
	/// happens from the doorway.
	/// </summary>
	IEnumerator OnInteractHotspotHall(IHotspot hotspot) 
	{ 
		yield return C.WalkToClicked();
		yield return C.FaceClicked();

		yield return E.ChangeRoom(R.Hall);
		yield return E.Break;
	}

	/// <summary>
	/// The hall exit answers look and use-item with E.ConsumeEvent instead of any walk or line.
	/// </summary>
	IEnumerator OnLookAtHotspotHall(IHotspot hotspot) { yield return E.ConsumeEvent; }
	IEnumerator OnUseInvHotspotHall(IHotspot hotspot, IInventory item) { yield return E.ConsumeEvent; }

	IEnumerator OnLookAtPropGuillotine(IProp prop)
	{
		yield return C.WalkToClicked();
		yield return C.FaceClicked();

		yield return C.Servo.Say("Luckily there's no head in the bucket.", 245);
		yield return C.Boia.Say("Not yet, there's not!", 22);
		yield return E.Break;
	}

	IEnumerator OnLookAtPropIron(IProp prop)
	{
		yield return C.WalkToClicked();
		yield return C.FaceClicked();

		yield return C.Servo.Say("It's the branding iron Carla uses to mark the prisoners.", 246);
		yield return C.Boia.Say("They make a nice roasted pork smell.", 23);
		yield return E.Break;
	}

	/// <summary>
	/// No walk here, only a turn to face Boia; the poster, flail and mace hotspots are handled the
	/// same way.
	/// </summary>
	IEnumerator OnLookAtCharacterBoia(ICharacter character)
	{
		yield return C.FaceClicked();
		yield return C.Servo.Say("That's Carla, the master's torturer and executioner.", 247);
		yield return C.Servo.Say("She really loves her job.", 248);
		yield return C.Boia.Say("I'm living my best life!", 24);
		yield return E.Break;
	}

	/// <summary>
	/// D.WithCarla.Start is not yielded, so the handler ends right after opening the dialog.
	/// </summary>
	IEnumerator OnInteractCharacterBoia(ICharacter character)
	{
		yield return C.WalkToClicked();
		yield return C.FaceClicked();

		D.WithCarla.Start();
		yield return E.Break;
	}

	IEnumerator OnLookAtHotspotPoster(IHotspot hotspot)
	{
		yield return C.FaceClicked();
		yield return C.Servo.Say("Ah, literal gallows humor.", 249);
		yield return C.Boia.Say("Humor? That's my motivational poster!", 25);
		yield return E.Break;
	}

	IEnumerator OnLookAtHotspotFlail(IHotspot hotspot)
	{
		yield return C.FaceClicked();
		yield return C.Servo.Say("That chain makes for an awful weapon.", 250);
		yield return C.Boia.Say("I know. That's just for decoration.", 26);
		yield return E.Break;
	}

	IEnumerator OnLookAtHotspotMace(IHotspot hotspot)
	{
		yield return C.FaceClicked();
		yield return C.Servo.Say("How long since you last used the mace?", 251);
		// Two SayBG lines and one blocking Say make all three characters answer at once, and the
		// script waits only for Boia's line.
		C.Stacker.SayBG("Thirteen minutes.", 18);
		C.Counter.SayBG("Thirteen minutes.", 14);
		yield return C.Boia.Say("Thirteen minutes.", 27);
		yield return E.Break;
	}

	IEnumerator OnLookAtPropFurnace(IProp prop)
	{
		yield return C.WalkToClicked();
		yield return C.FaceClicked();

		yield return C.Servo.Say("The furnace where Carla heats her branding iron.", 252);
		yield return C.Boia.Say("Sometimes I also take an ember and throw it at them.", 28);
		yield return E.Break;
	}

	/// <summary>
	/// The Pot and Teapot get a line about needing a surface; other items fall through to E.Break
	/// with no response.
	/// </summary>
	IEnumerator OnUseInvPropFurnace(IProp prop, IInventory item)
	{
		if (item == I.Pot || item == I.Teapot)
		{
			yield return C.WalkToClicked();
			yield return C.FaceClicked();

			yield return C.Servo.Say("It would just fall inside. I need a surface for this.", 253);
		}
		yield return E.Break;
	}

	/// <summary>
	/// Returning pawns or the knight to the chest only draws Boia's reply; the items stay in the
	/// inventory.
	/// </summary>
	IEnumerator OnUseInvPropChest(IProp prop, IInventory item)
	{
		if (item == I.Pawns || item == I.PawnsGlued || item == I.Knight)
		{
			yield return C.WalkToClicked();
			yield return C.FaceClicked();

			yield return C.Boia.Say("There's no need to, I'll clean up later.", 29);
		}
		yield return E.Break;
	}

	/// <summary>
	/// Plain Pawns draw Stacker's protest and the Knight draws Servo's remark; other items get no
	/// reply.
	/// </summary>
	IEnumerator OnUseInvPropGuillotine(IProp prop, IInventory item)
	{
		if (item == I.Pawns)
		{
			yield return C.WalkToClicked();
			yield return C.FaceClicked();
			yield return C.Stacker.Say("Hey! You can't cut their heads off!", 19);
		}
		else if (item == I.Knight)
		{
			yield return C.WalkToClicked();
			yield return C.FaceClicked();
			yield return C.Servo.Say("I know he said the mane, but I guess the master can cut it off himself.", 254);
		}
		yield return E.Break;
	}

	/// <summary>
	/// Counter has no pawn branch: Iron and Flower draw Boia's replies, and every other item gets
	/// Servo's refusal.
	/// </summary>
	IEnumerator OnUseInvCharacterCounter(ICharacter character, IInventory item)
	{
		if (item == I.Iron)
		{
			yield return C.WalkToClicked();
			yield return C.FaceClicked();
			yield return C.Boia.Say("Hey, that's my job!", 30);
		}
		else if (item == I.Flower)
		{
			yield return C.WalkToClicked();
			yield return C.FaceClicked();
			yield return C.Boia.Say("Please don't feed the prisoners.", 31);
		}
		else
		{
			yield return C.WalkToClicked();
			yield return C.FaceClicked();
			yield return C.Servo.Say("I don't think he'll be interested.", 255);
		}
		yield return E.Break;
	}

	/// <summary>
	/// Every item gets a reply: the Iron is left with Servo, and the Teapot draws Counter's
	/// background "Oh, no!" alongside Stacker's blocking one.
	/// </summary>
	IEnumerator OnUseInvCharacterBoia(ICharacter character, IInventory item)
	{
		if (item == I.Iron)
		{
			yield return C.WalkToClicked();
			yield return C.FaceClicked();
			yield return C.Boia.Say("You can keep it for today.", 32);
		}
		else if (item == I.Teapot)
		{
			yield return C.WalkToClicked();
			yield return C.FaceClicked();

			yield return C.Boia.Say("Boiling water? Now that's an idea!", 33);
			C.Counter.SayBG("Oh, no!", 15);
			yield return C.Stacker.Say("Oh, no!", 20);
		}
		else
		{
			yield return C.WalkToClicked();
			yield return C.FaceClicked();
			yield return C.Boia.Say("You're full of good ideas, aren't you.", 34);
		}
		yield return E.Break;
	}
}
