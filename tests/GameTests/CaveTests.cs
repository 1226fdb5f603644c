/*
 * Plays the Cave's clock, pendulum, light and master puzzle through the text player and checks the
 * printed transcript. Each test calls Start for a fresh game and then passes command strings to
 * Run. Run returns only what was printed since the last Start or Run, so each assertion sees just
 * the output of its own commands. Later tests reuse the shared WakeTheMaster sequence and read
 * game state through Globals once the commands have run.
 */
using PowerTools.Quest;
using Xunit;

public class CaveTests : Play
{
	[Fact]
	public void TheClockAndTheLightWakeTheMaster()
	{
		Start();
		// Mirror is clicked twice so that the second click's refusal line lands in the same
		// transcript as the first click's "+ Shard" pickup.
		string cave = Run("click New", "look Master", "click Mirror", "click Mirror", "click Paperweight", "look Memoir", "click Clock", "click Master");
		Assert.Contains("Servo: Two hundred years of slumber and he still can't get enough.", cave);
		Assert.Contains("+ Shard", cave);
		Assert.Contains("Servo: There's nothing else I can take.", cave);
		Assert.Contains("Servo: I've never read anything this ridiculous.", cave);
		Assert.Contains("* Pendulum: shown", cave);
		Assert.Contains("(Master can't be clicked now)", cave);
		// The paperweight repairs the pendulum, and one Minutes click moves the hour from one to
		// two. The 1.5 second wait after leaving lets the clock chime, and the final look shows
		// the master has become drowsy.
		string clock = Run("use Paperweight on Pendulum", "click Minutes", "look Minutes", "click exit", "wait 1.5", "look Master");
		Assert.Contains("Servo: Ah, now it should work again.", clock);
		Assert.Contains("Servo: It points at two o'clock.", clock);
		Assert.Contains("Clock: *ding*", clock);
		Assert.Contains("Servo: He's losing his battle against sleep.", clock);
		// Walking to SpotHide and back to GameStart switches the Spot light off and then on, which
		// is why the output ends with those two lines.
		string window = Run("click Window", "walk SpotHide", "walk GameStart");
		Assert.Contains("Servo: They won't open more than this.", window);
		Assert.Contains("* Spot: light on\n* Curtains: curtains2", window);
		Assert.EndsWith("* Spot: light off\n* Spot: light on\n", window);
		// Setting the hour again brings another chime, so the master is drowsy when the shard aims
		// the light at SweetSpot. The wake-up ends with the door sound and a move to the Hall.
		string wake = Run("click Clock", "click Minutes", "click exit", "wait 1.5", "use Shard on Light", "point SweetSpot");
		Assert.Contains("Master: Hey, stop it!", wake);
		Assert.Contains("Master: I do. Just give me a few minutes.\n* sound: door\n== Hall ==", wake);
	}

	[Fact]
	public void TheClockChimesTheNewHourAndTheMasterSleepsAgainAfterTheLastChime()
	{
		Start();
		// Three Minutes clicks after the repair move one o'clock to four, and the test expects
		// four chimes, so the chime count follows the new hour rather than the number of clicks.
		Run("click New", "click Paperweight", "click Clock", "use Paperweight on Pendulum", "click Minutes", "click Minutes", "click Minutes");
		string rings = Run("click exit", "wait 7.5", "look Master");
		Assert.Equal(4, Count(rings, "Clock: *ding*"));
		Assert.Contains("Servo: He's losing his battle against sleep.", rings);
		// Three more seconds after the last chime are enough for the master to fall back into the
		// sleeping reply.
		Assert.Contains("Servo: Two hundred years of slumber and he still can't get enough.", Run("wait 3", "look Master"));
	}

	[Fact]
	public void TheClockRingsOnlyWhenItsHourChangedWithARepairedPendulum()
	{
		Start();
		// The hour is changed without repairing the pendulum, so no chime is expected.
		Assert.DoesNotContain("*ding*", Run("click New", "click Clock", "click Minutes", "click exit", "wait 5"));
		// The pendulum is repaired here but the hour is left alone, so leaving through exitL
		// brings no chime either.
		Run("click Paperweight", "click Clock", "use Paperweight on Pendulum");
		Assert.DoesNotContain("*ding*", Run("click exitL", "wait 5"));
	}

	[Fact]
	public void TheLightWakesOnlyADrowsyMasterWhereItHitsTheSweetSpotAndAClickEndsAiming()
	{
		Start();
		Run("click New", "click Window", "click Mirror");
		// The master is not drowsy yet, so aiming at the sweet spot only hides the inventory bar,
		// and a bare click afterwards ends aiming and shows the bar again.
		string asleep = Run("use Shard on Light", "point SweetSpot", "wait 1");
		Assert.Contains("[InventoryBar hidden]", asleep);
		Assert.DoesNotContain("Hey, stop it!", asleep);
		Assert.Contains("[InventoryBar shown]", Run("click"));
		Run("click Paperweight", "click Clock", "use Paperweight on Pendulum", "click Minutes", "click Minutes", "click exit", "wait 1.5");
		// The master is drowsy now, but pointing at 0 0 misses the sweet spot. Moving the point
		// onto SweetSpot while still aiming is what triggers the reaction.
		Assert.DoesNotContain("Hey, stop it!", Run("use Shard on Light", "point 0 0", "wait 1"));
		Assert.Contains("Master: Hey, stop it!", Run("point SweetSpot"));
	}

	[Fact]
	public void BackInTheStudyTheMasterExplainsTheSpellAndLaterTellsHisJokeAndHearsTheHorseNews()
	{
		Start();
		string part2 = Run(WakeTheMaster);
		Assert.Contains("Master: You may come back in, servant!\n* sound: door\n== Cave ==", part2);
		Assert.Contains("* BedMade: shown\n* Clock_broken: shown\n* Spring: shown", part2);
		Assert.EndsWith("Master: Any questions?\n[WithMaster] 2 | 3 | 4 | 5 | 6 | Bye\n", part2);
		// Choosing 5 and then Bye closes the dialogue, so Assert.Equal on the Spring click sees
		// only its hide and pickup lines.
		Run("option 5", "option Bye");
		Assert.Equal("* Spring: hidden\n+ Spring\n", Run("click Spring"));
		string study = Run("look Clock_broken", "click Clock_broken", "click Window", "look Portrait");
		Assert.Contains("Master: It was either the clock, or you.", study);
		Assert.Contains("Servo: There's nothing left to salvage.", study);
		Assert.Contains("Master: Don't you dare.", study);
		Assert.Contains("Master: I stay the same age forever. It will fade.", study);
		// These three looks in the changed Cave must not fall through to a "shouldn't happen"
		// line.
		Assert.DoesNotContain("shouldn't happen", Run("look SweetSpot", "look Spot", "look Clock"));
		string back = Run(FirstStableVisit);
		Assert.Contains("Master: It was \"count\", not \"master\".", back);
		Assert.Contains("Servo: PowerHooves is dead.", back);
		Assert.True(Globals.KnowsAboutHorse);
		// Once the joke has been told, walking from the Hall to the Bedroom must not repeat it.
		Assert.DoesNotContain("count", Run("click Hall", "click Bedroom"));
	}

	[Fact]
	public void WithMasterBranchesOnceAndTakesTheShardBackOnBye()
	{
		Start(debug: true);
		Run(WakeTheMaster);
		// Picking option 2 twice prints the execution line once but "Of pain." twice, so part of
		// that branch replays on every pick.
		string first = Run("option 2", "option 2");
		Assert.Equal(1, Count(first, "Servo: Lapidation isn't a common method of execution anymore."));
		Assert.Equal(2, Count(first, "Master: Of pain."));
		string talk = Run("option 3", "option 4", "option 5", "option 6");
		Assert.Contains("Master: Just cut some hair from my horse.", talk);
		// Option 5 disappears once it has been chosen, while 2, 3, 4 and 6 stay listed as used.
		// That is why asking for option 5 again is rejected.
		Assert.EndsWith("[WithMaster] 2 (used) | 3 (used) | 4 (used) | 6 (used) | Bye\n", talk);
		Assert.True(Globals.CountJoke);
		Assert.Contains("There is no option 5 to choose.", Run("option 5"));
		// The debug key fills the inventory with the Iron, Skull and Sieve that are used on the
		// master after Bye takes the shard back.
		Run("key BackQuote+I");
		string bye = Run("option Bye");
		Assert.Contains("Master: Give me that piece of mirror.", bye);
		Assert.Contains("- Shard", bye);
		Assert.Contains("Master: Good. It makes them crispier.", Run("use Iron on Master"));
		Assert.Contains("Servo: I wonder if we knew the same horse.", Run("use Skull on Master"));
		Assert.Contains("Servo: I think he'd scold me if I disturbed him for this.", Run("use Sieve on Master"));
	}
}
