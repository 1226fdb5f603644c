/*
 * Scripts the dialog tree between C.Servo and C.Stacker, with the global flags Counting and
 * WonStacking choosing which lines play. OnStart hides option 3 when Counting is false. Option2
 * passes the whole exchange to Globals.AskPieces. Option4 ends the conversation.
 */
using System.Collections;
using PowerTools;
using PowerTools.Quest;
using PowerScript;

public class DialogWithPrisoner : DialogTreeScript<DialogWithPrisoner>
{
	public IEnumerator OnStart()
	{
		// When Counting is false at the start, option 3 is turned off with OffForever. OffForever
		// keeps it off even if Counting later becomes true.
		if (!Globals.Counting)
		{
			Option(3).OffForever();
		}
		yield return E.Break;
	}

	public IEnumerator OnStop()
	{
		yield return E.Break;
	}

	IEnumerator Option1(IDialogOption option)
	{
		yield return C.Servo.Say("What are you doing?", 327);
		yield return C.Stacker.Say("Stacking chess pieces.", 23);
		yield return C.Stacker.Say("I'm killing time while I wait for the next game of cards.", 24);
		yield return C.Servo.Say("And when is it?", 328);
		// Four cases. Counting with WonStacking false plays 25 then 26. Counting with WonStacking
		// true plays only 25. No counting and WonStacking false plays 27. No counting and
		// WonStacking true leaves the question unanswered.
		if (Globals.Counting)
		{
			yield return C.Stacker.Say("As soon as Gary stops counting his points from the last game.", 25);
			if (!Globals.WonStacking)
			{
				yield return C.Stacker.Say("And also if I get bored of stacking.", 26);
			}
		}
		else if (!Globals.WonStacking)
		{
			yield return C.Stacker.Say("As soon as I get bored of stacking.", 27);
		}
		yield return E.Break;
	}

	IEnumerator Option2(IDialogOption option)
	{
		// This coroutine waits until the coroutine from Globals.AskPieces has finished before it
		// ends.
		yield return E.WaitFor(() => Globals.AskPieces(), true);
		yield return E.Break;
	}

	IEnumerator Option3(IDialogOption option)
	{
		yield return C.Servo.Say("Why is that guy counting?", 329);
		yield return C.Stacker.Say("Gary? He's just stubborn.", 28);
		yield return C.Stacker.Say("I won the last game of cards but he insists I miscounted the points.", 29);
		yield return C.Stacker.Say("So he's trying to count them himself.", 30);
		yield return E.Break;
	}

	IEnumerator Option4(IDialogOption option)
	{
		yield return C.Servo.Say("See you.", 330);
		yield return C.Stacker.Say("I'll be here all day if you need me.", 31);
		// Clearing Used keeps the farewell from being marked as chosen, and Stop then closes the
		// tree.
		option.Used = false;
		Stop();
		yield return E.Break;
	}

	IEnumerator Option5(IDialogOption option)
	{
		yield return C.Servo.Say("How can you do that with your leg?", 331);
		yield return C.Stacker.Say("Various sessions on the rack will do that to your joints.", 32);
		yield return C.Stacker.Say("Carla has a talent for such things.", 33);
		// C.Boia speaks into this exchange after Stacker's two lines.
		yield return C.Boia.Say("I'll be getting my physiotherapy license soon!", 37);
		yield return E.Break;
	}

}
