/*
 * Scripts the dialog tree between C.Servo and C.Boia. OnStart plays a two-line greeting each time
 * the tree opens, and each OptionN coroutine plays one exchange when the player picks that option.
 * Option1 hides itself after playing once, and Option5 ends the conversation. The other options
 * are not turned off here, and no global state is read or written.
 */
using System.Collections;
using PowerTools;
using PowerTools.Quest;
using PowerScript;

public class DialogWithCarla : DialogTreeScript<DialogWithCarla>
{
	public IEnumerator OnStart()
	{
		yield return C.Servo.Say("Hey Carla.", 332);
		yield return C.Boia.Say("Hey, servant.", 38);
		yield return E.Break;
	}

	public IEnumerator OnStop()
	{
		yield return E.Break;
	}
	
	IEnumerator Option1(IDialogOption option)
	{
		yield return C.Servo.Say("Why doesn't anybody call me by my name?", 333);
		yield return C.Boia.Say("Why, you have a name?", 39);
		yield return C.Boia.Say("I thought the master took it away when he cursed you.", 40);
		yield return C.Servo.Say("But I had one anyway! It's...", 334);
		// Half-second pause before the punchline; the player can skip it.
		yield return E.WaitSkip(0.5f);
		yield return C.Servo.Say("...I forgot.", 335);
		yield return C.Boia.Say("Good job, servant.", 41);
		// Hides this option permanently once its exchange has played, so the name question can be
		// asked only once.
		option.OffForever();
		yield return E.Break;
	}

	IEnumerator Option2(IDialogOption option)
	{
		yield return C.Servo.Say("How's life?", 336);
		yield return C.Boia.Say("It can't get better.", 42);
		yield return C.Boia.Say("I slept like a baby for two centuries and I'm full of energy for new tortures.", 43);
		// SayBG does not block, so Stacker's line starts and the coroutine goes straight on to
		// Counter's blocking Say, and both prisoners speak at once.
		C.Stacker.SayBG("Yay...", 34);
		yield return C.Counter.Say("Yay...", 19);
		yield return E.Break;
	}

	IEnumerator Option3(IDialogOption option)
	{
		yield return C.Servo.Say("Do you ever long for freedom?", 337);
		yield return C.Boia.Say("Why would I?", 44);
		yield return C.Boia.Say("I have a roof over my head, a hot meal every day and plenty of entertainment.", 45);
		yield return C.Servo.Say("First, that's not a roof. It's a cave.", 338);
		yield return C.Boia.Say("Still.", 46);
		yield return C.Servo.Say("Second, the hot meal is always just soup.", 339);
		yield return C.Boia.Say("Keeps my fat levels low.", 47);
		yield return C.Servo.Say("And I think you can get more entertainment in the outside world.", 340);
		yield return C.Boia.Say("I heard that torture is frowned upon nowadays.", 48);
		yield return C.Boia.Say("So there's nothing out there for me.", 49);
		yield return E.Break;
	}

	IEnumerator Option4(IDialogOption option)
	{
		yield return C.Servo.Say("Don't you ever feel sorry for them?", 341);
		yield return C.Boia.Say("Why? They like it!", 50);
		yield return E.WaitSkip(0.5f);
		yield return C.Boia.Say("You like it, don't you?", 51);
		// Same overlap as in Option2: both prisoners answer together, and C.Boia speaks only after
		// Counter's line ends.
		C.Stacker.SayBG("Yes, Carla!", 35);
		yield return C.Counter.Say("Yes, Carla!", 20);
		yield return C.Boia.Say("See?", 52);
		yield return C.Servo.Say("Then why do they scream that way when you do your things?", 342);
		yield return C.Boia.Say("Pfft. That's just air escaping them.", 53);
		yield return E.Break;
	}

	IEnumerator Option5(IDialogOption option)
	{
		yield return C.Servo.Say("Bye.", 343);
		yield return C.Boia.Say("Have fun.", 54);
		// Clearing Used keeps the farewell from being marked as already chosen, so it looks the
		// same on every visit.
		option.Used = false;
		// Stop closes the dialog tree after the farewell lines have finished.
		Stop();
		yield return E.Break;
	}

}
