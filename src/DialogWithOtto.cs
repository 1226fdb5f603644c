/*
 * Scripts the dialog tree between C.Servo and C.Otto. OnStart greets Otto and uses FirstTimeShown
 * so the long introduction plays only the first time the tree opens. Option2 uses the
 * E.FirstOccurrence key "whygrumpy" for the same kind of once-only exchange. Option1 and Option3
 * repeat unchanged, and Option4 ends the conversation. No global flags are read or written here.
 */
using System.Collections;
using PowerTools;
using PowerTools.Quest;
using PowerScript;

public class DialogWithOtto : DialogTreeScript<DialogWithOtto>
{
	public IEnumerator OnStart()
	{
		yield return C.Servo.Say("Hello, Otto.", 315);
		// True only the first time this tree is shown, so later visits go straight to Otto's short
		// question after Servo's greeting.
		if (FirstTimeShown)
		{
			yield return C.Otto.Say("Oooh, look who's here.", 48);
			yield return C.Otto.Say("The Count's right hand.", 49);
			yield return C.Otto.Say("The short, wrinkly and puny right hand.", 50);
			yield return C.Servo.Say("Nice to see you too, Otto.", 316);
			yield return C.Servo.Say("I need to get to the dungeon.", 317);
			yield return C.Otto.Say("Ahhh, I would *love* to let you in, but see...", 51);
			yield return C.Otto.Say("...I'm not in the right mood now.", 52);
			yield return C.Servo.Say("Are you ever?", 318);
			yield return C.Otto.Say("That's a good point, but today not in particular.", 53);
		}
		else
		{
			yield return C.Otto.Say("What do you want?", 54);
		}
		yield return E.Break;
	}

	public IEnumerator OnStop()
	{
		yield return E.Break;
	}

	IEnumerator Option1(IDialogOption option)
	{
		yield return C.Servo.Say("Can you please let me through?", 319);
		yield return C.Otto.Say("Let me think...", 55);
		// Skippable half-second pause so Otto seems to think before refusing.
		yield return E.WaitSkip(0.5f);
		yield return C.Otto.Say("No.", 56);
		yield return E.Break;
	}

	IEnumerator Option3(IDialogOption option)
	{
		yield return C.Servo.Say("What can I do to brighten your day?", 320);
		yield return C.Otto.Say("I'm craving company. Someone with whom I could feel a connection.", 57);
		yield return C.Servo.Say("And something tells me I won't be the right candidate.", 321);
		yield return C.Otto.Say("Of course you won't. Not after two hundred years of harboring spite.", 58);
		yield return E.Break;
	}

	IEnumerator Option2(IDialogOption option)
	{
		yield return C.Servo.Say("Why such a temper?", 322);
		// The first pick plays the full account of the spell, and every later pick gets only the
		// one-line complaint.
		if (E.FirstOccurrence("whygrumpy"))
		{
		yield return C.Otto.Say("Do you remember the spell?", 59);
		yield return C.Servo.Say("How could I not.", 323);
		yield return C.Otto.Say("Do you remember the exact wording our master used?", 60);
		yield return C.Servo.Say("\"Two centuries of slumber I cast on those who inhabit these walls.\"", 324);
		yield return C.Servo.Say("\"Shall their eyelids be heavy, and their flesh relaxed.\"", 325);
		// Skippable pause after Servo recites the spell, before Otto's outburst.
		yield return E.WaitSkip(0.5f);
		yield return C.Otto.Say("Well guess what happens IF YOU DON'T HAVE EITHER.", 61);
		yield return C.Otto.Say("I SPENT TWO CENTURIES SITTING ON THIS MANTELPIECE.", 62);
		yield return C.Otto.Say("AWAKE.", 63);
		yield return C.Otto.Say("ALONE.", 64);
		yield return C.Otto.Say("BORED.", 65);
		yield return C.Otto.Say("I swore I would get revenge on every single one of you.", 66);
		}
		else
		{
			yield return C.Otto.Say("I'm bored out of my mind!", 67);
		}
		yield return E.Break;
	}

	IEnumerator Option4(IDialogOption option)
	{
		yield return C.Servo.Say("See you later.", 326);
		yield return C.Otto.Say("Must we really?", 68);
		// Clearing Used keeps the farewell from being marked as chosen. Stop then closes the tree
		// after Otto's reply.
		option.Used = false;
		Stop();
		yield return E.Break;
	}

}
