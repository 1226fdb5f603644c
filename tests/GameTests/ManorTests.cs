using Xunit;

public class ManorTests : Play
{
	/// <summary>
	/// Wakes the master, closes his dialogue with Bye and enters the Hall, returning only the
	/// output of that final step.
	/// </summary>
	string ToTheHall(bool debug = false)
	{
		Start(debug);
		Run(WakeTheMaster);
		return Run("option Bye", "click Hall");
	}

	[Fact]
	public void OttoBefriendsTheSkullAndOpensTheDungeon()
	{
		Assert.Contains("== Hall ==", ToTheHall(debug: true));
		Assert.Contains("Servo: But also the chapter on steaks is good.", Run("look Book1"));
		Assert.Contains("(Bookcase can't be clicked now)", Run("look Bookcase", "look Bookcase"));
		// Taking Book7 gives the VentriBook and shows a hole in the bookcase, which stays until
		// the book is used up.
		Assert.Contains("+ VentriBook\n* Ventribookhole: shown", Run("click Book7"));
		Assert.Contains("Otto: The short, wrinkly and puny right hand.", Run("click Otto", "option 4"));
		Assert.Contains("Otto: What do you want?", Run("click Otto", "option 4"));
		Run("key BackQuote+I");
		// Giving Otto the skull shows the Horse object. After five seconds Otto asks his first
		// question, and each right book is followed by a wait for the next one.
		Assert.Contains("* Horse: shown", Run("use Skull on Otto"));
		Assert.Contains("Otto: If you could travel anywhere, where would you go?", Run("wait 5"));
		Assert.Contains("Otto: I've been there once, absolutely stunning.", Run("use VentriBook on Book9", "wait 5"));
		Assert.Contains("Otto: Ooh, tasty!", Run("use VentriBook on Book4", "wait 5"));
		// The third right answer in a row removes the VentriBook, hides the hole and clears
		// OttoGrumpy.
		string mates = Run("use VentriBook on Book6");
		Assert.Contains("Otto: I feel we have a connection!", mates);
		Assert.Contains("- VentriBook", mates);
		Assert.Contains("* Ventribookhole: hidden", mates);
		Assert.False(Globals.OttoGrumpy);
		// Over 31 seconds Otto speaks at least twice, so his lines keep coming after he has been
		// befriended.
		Assert.True(Count(Run("wait 31"), "Otto: ") >= 2);
		string wall = Run("click Otto");
		Assert.Contains("* Wall: wallopen", wall);
		Assert.Contains("== Dungeon ==", Run("click Dungeon"));
	}

	[Fact]
	public void OttoNeedsThreeRightAnswersInARowAndGivesTheSkullBackAfterEightSeconds()
	{
		ToTheHall(debug: true);
		// Book9 starts a run of right answers, the wrong Book1 breaks it, and the answers that
		// follow do not make three in a row. OttoGrumpy therefore stays true.
		Run("key BackQuote+I", "use Skull on Otto", "wait 5", "use VentriBook on Book9", "wait 5");
		Assert.Contains("Otto: Uhh... what?", Run("use VentriBook on Book1", "wait 5"));
		Run("use VentriBook on Book6", "wait 5", "use VentriBook on Book8", "wait 5");
		Assert.True(Globals.OttoGrumpy);
		Assert.Contains("Otto: I didn't ask *you*.", Run("look", "look Book5"));
		// The longer wait reaches the timeout: the Horse is hidden and the Skull returns to the
		// inventory, with Otto still grumpy.
		string timeout = Run("wait 15");
		Assert.Contains("Otto: Do me a favor and take her back.", timeout);
		Assert.Contains("* Horse: hidden\n+ Skull", timeout);
		Assert.True(Globals.OttoGrumpy);
	}

	[Fact]
	public void KitchenBoilsTheTeaAndMakesTheGlue()
	{
		ToTheHall(debug: true);
		// The debug key supplies the kitchen items. Each use below then checks one step of the
		// required order: hook before water, fire before pot, and pot on the fire before hooves.
		Run("click Kitchen", "key BackQuote+I");
		Assert.Contains("Servo: It's missing the piston rod.", Run("use Teapot on Pump"));
		Assert.Contains("Servo: Hmm, the spring is too short to reach the piston.", Run("use Spring on Pump"));
		Assert.Contains("- Hook", Run("use Hook on Pump"));
		Assert.Contains("* Pot: hidden", Run("click Tea", "click Pot"));
		Assert.Contains("Servo: It won't do much without a fire.", Run("use Pot on Plate"));
		// The pot is used on the pump twice, so the second use is refused because it is already
		// filled.
		Assert.Contains("Servo: The pot's already filled with water.", Run("use Pot on Pump", "use Pot on Pump"));
		Assert.Contains("* Fire: shown", Run("use Iron on Firebox"));
		Assert.Contains("* PotFire: shown", Run("use Pot on Plate"));
		Assert.Contains("Servo: This pot is too big for an infusion.", Run("use Flower on PotFire"));
		Assert.Contains("[DisplayBox] ...some time later...", Run("use Hooves on PotFire"));
		Assert.Contains("Servo: It's a bit useless without water.", Run("use Teapot on Plate"));
		Assert.Contains("Servo: It's filled with water.", Run("use Teapot on Pump", "look", "look Teapot"));
		// A filled teapot on the lit plate starts boiling and sets TeaBoiling. Using it on the
		// plate again only reports that it is already boiling.
		Assert.Contains("Master: Ah, what a lovely sound.", Run("use Teapot on Plate"));
		Assert.True(Globals.TeaBoiling);
		Assert.Contains("Servo: It's already boiling.", Run("use Teapot on Plate"));
		Assert.Contains("Servo: It contains a dandelion infusion.", Run("use Flower on Teapot", "look Teapot"));
	}

	[Fact]
	public void TheYardLinksTheKitchenAndTheStableAndHasTheFlower()
	{
		ToTheHall();
		Assert.Contains("== Yard ==", Run("click Kitchen", "click Yard"));
		// Assert.Equal checks the whole output: the pickup sound, the hidden Flower and the
		// inventory addition, with nothing else.
		Assert.Equal("* sound: pickup\n* Flower: hidden\n+ Flower\n", Run("click Flower"));
		Assert.Contains("== Stable ==", Run("click Stable"));
		// After the first stable visit has sent Servo back to the Cave, a second trip stays in the
		// Stable, so the Yard and Kitchen links can be checked from there.
		Run("click Hall", "click Kitchen", "click Yard", "click Stable");
		Assert.Contains("== Yard ==", Run("click Yard"));
		Assert.Contains("== Kitchen ==", Run("click Kitchen"));
	}

	[Fact]
	public void TheStableHoldsWhatIsLeftOfTheHorse()
	{
		ToTheHall();
		string first = Run("click Kitchen", "click Yard", "click Stable");
		Assert.Contains("* Door: door2\n* Hooves: shown\n* Skull: shown", first);
		// The first stable visit ends in the Cave. FirstStableVisit then repeats the trip so that
		// the Stable can actually be explored.
		Assert.Contains("Servo: I need to tell the master.\n== Cave ==", first);
		Assert.Contains("Servo: PowerHooves is dead.", first);
		Run(FirstStableVisit);
		string stable = Run("look Tools", "look Saddle", "click Wheelbarrow", "click Hooves", "click Skull");
		Assert.Contains("Servo: Boy, that horse loved to defecate.", stable);
		Assert.Contains("Servo: And the master would always scold me for that.", stable);
		Assert.Contains("Servo: It's unusable.", stable);
		Assert.Contains("+ Hooves", stable);
		Assert.Contains("+ Skull", stable);
		Assert.Contains("== Yard ==", Run("click Yard"));
	}

	/// <summary>
	/// The first stable trip ends in the Cave, where the Spring is picked up before
	/// SkullToOttoAndDungeon leads to the Dungeon. The Dungeon test later needs that Spring for the
	/// Wheel.
	/// </summary>
	string ToTheDungeon()
	{
		ToTheHall();
		Run("click Kitchen", "click Yard", "click Stable", "click Spring");
		return Run(SkullToOttoAndDungeon);
	}

	[Fact]
	public void TheDungeonGivesItsToolsAndTheStackingChallenge()
	{
		Assert.Contains("Boia: That makes you even more useless then.", ToTheDungeon());
		Assert.Contains("+ Iron", Run("click Iron"));
		Assert.Contains("Boia: Stay away, you already had your part.", Run("click Plate", "click Chest", "click Chest"));
		// Using an item on a Dungeon object swaps it for a new one: the Plate becomes the Sieve
		// and the Spring becomes the Hook.
		Assert.Contains("- Plate\n+ Sieve", Run("use Plate on Maiden"));
		Assert.Contains("- Spring\n+ Hook", Run("use Spring on Wheel"));
		// Option 2 hands over the Pawns and then stays in the WithPrisoner list marked as used.
		Assert.EndsWith("+ Pawns\n[WithPrisoner] 1 | 2 (used) | 3 | 4 | 5\n", Run("click Stacker", "option 2"));
		Assert.Contains("Stacker: I told you, not before you beat my stacking record.", Run("option 2", "option 4"));
		Assert.Contains("Stacker: Aww, too bad.", Run("use Pawns on Stacker", "look"));
		// Option 1 drops out of the WithCarla list once chosen, and option 5 leaves the dialogue.
		// Talking again shows the same shortened list.
		Assert.EndsWith("[WithCarla] 2 | 3 | 4 | 5\n", Run("click Boia", "option 1"));
		Run("option 5");
		Assert.EndsWith("[WithCarla] 2 | 3 | 4 | 5\n", Run("click Boia"));
		Assert.Contains("== Hall ==", Run("option 5", "click Hall"));
	}

	[Fact]
	public void TheCounterConcedesOnTheThirdRollInARowInTheRegion()
	{
		ToTheDungeon();
		Run("click Chest");
		Assert.Contains("Counter: ", Run("walk Disturb"));
		// None of these three rolls makes the counter concede, and the disturbance count reaches
		// two.
		Run("click Die", "wait 7", "click Die", "click Die");
		Assert.Equal(2, Globals.TimesCounterDisturbed);
		// Walking out to Enter and back starts a fresh run in the region. Two rolls leave Counting
		// on, and the third in a row makes him concede, clearing both Counting and Playing.
		Run("walk Enter", "walk Disturb", "click Die", "click Die");
		Assert.True(Globals.Counting);
		Assert.Contains("Counter: You know what, Neil? I concede. You won.", Run("click Die"));
		Assert.False(Globals.Counting);
		Assert.False(Globals.Playing);
		// After the concession, option 3 no longer appears in the WithPrisoner list.
		Assert.EndsWith("[WithPrisoner] 1 | 2 | 4 | 5\n", Run("click Stacker"));
	}

	[Fact]
	public void InventoryItemsLookUseAndCombine()
	{
		Start(debug: true);
		Run("click New", "key BackQuote+I");
		Assert.Contains("Servo: Finally a good use for a horse.", Run("look Glue"));
		Assert.Contains("Servo: It's empty.", Run("look Teapot"));
		Assert.Contains("Servo: It's just a paperweight.", Run("look I.Paperweight"));
		Assert.EndsWith("(holding Teapot)\n(hands free)\n", Run("click Teapot", "look"));
		// Clicking an inventory item holds it, and using the item on itself releases it again.
		Assert.Equal("(holding Pot)\n(hands free)\n", Run("click Pot", "use Pot on Pot"));
		// The regex captures the die face from the frame name, so "Die4" must be followed by
		// "Servo: 4!".
		Assert.Matches(@"\* Die: Die([1-6])\nServo: \1!\n", Run("click Die"));
		Assert.Contains("Servo: This would melt the plate.", Run("use Iron on I.Plate"));
		Assert.Contains("Servo: I only add ingredients to the soup when the pot is over the fire.", Run("use Hooves on Pot"));
		Assert.Contains("Servo: He wouldn't eat them when he was alive, let alone now.", Run("use Flower on Skull"));
		Assert.Contains("- Flower\nServo: Maybe this will make a nice infusion.", Run("use Teapot on Flower"));
		// Combining the Pawns with the Glue removes the Glue, releases the held item and replaces
		// the Pawns.
		Assert.Contains("Servo: This will make it easier.\n- Glue\n(hands free)\n- Pawns", Run("use Pawns on Glue"));
	}

	[Fact]
	public void UnhandledClicksGetTheGlobalScriptsLines()
	{
		Start(debug: true);
		Run("click New", "key BackQuote+I");
		// Each reply comes from an unhandled verb or item, so the checks pair a fixed target with
		// different verbs and items.
		Assert.Contains("Servo: I wouldn't know what to do.", Run("click Bed"));
		Assert.Contains("Servo: I actually don't know what this is.", Run("look Canopy"));
		Assert.Contains("Servo: Whatever I have to say, I can say it with my own voice.", Run("use VentriBook on Bed"));
		Assert.Contains("Servo: That doesn't need to be glued.", Run("use Glue on Bed"));
		Assert.Contains("Servo: I don't want to burn it.", Run("use Iron on Bed"));
		Assert.Contains("Servo: I wouldn't know what to do.", Run("use Die on Bed"));
		Assert.Contains("Servo: I don't know how to use them together.", Run("use Glue on Hooves"));
	}
}
