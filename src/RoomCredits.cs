/*
 * Plays the end credits when the room is entered: starts music, fades the screen in, then shows
 * each localized card in turn on the "Text" prop before stopping the music and moving to the Hall
 * room. The whole sequence is one coroutine, so each step waits for the previous yield to finish.
 */
using JetBrains.Annotations;
using PowerTools.Quest;
using System.Collections;

public class RoomCredits : RoomScript<RoomCredits>
{
	IEnumerator OnEnterRoomAfterFade()
	{
		string[] credits = new string[]
		{
			SystemText.Localize ("a game by\n<size=32>Studio Example</size>", 78),
			SystemText.Localize ("Story, puzzles, art, dialogue, music and sound\n<size=32>Marco \"Tinker\" Rossetti</size>", 79),
			SystemText.Localize ("Inspiration\n<size=32>Lena and Mia Rossetti</size>", 80),
			SystemText.Localize ("Testers\nLuca \"Pebble\" Ferrante\nMarco \"Quill Ember\" Verdi\nEnzo \"qrtz\" Malvesi\nPietro \"Lantern\" Varani", 81),
			SystemText.Localize("<size=32>Owen Hartley</size>\nas The Servant", 82),
			SystemText.Localize("<size=32>Owen Brandt</size>\nas The Master", 166),
			SystemText.Localize("<size=32>RT Morrow</size>\nas Otto", 167),
			SystemText.Localize("<size=32>Nora Whitfield</size>\nas Carla", 168),
			SystemText.Localize("<size=32>Callum Pryce</size>\nas Neil", 169),
			SystemText.Localize("<size=32>Simon Ashby</size>\nas Gary", 170),
			SystemText.Localize("<size=32>Graham Ellery</size>\nas the narrator", 171),
			SystemText.Localize ("Made in 14 days for AdvJam2023\n\nMade on Unity with PowerQuest by PowerHoof", 83)
		};
		SystemAudio.PlayMusic("credits");
		yield return E.FadeIn(1f);
		yield return E.Wait(1f);
		for ( int i = 0; i < credits.Length; i++ )
		{
			// The fade below starts from alpha 0, so the new text only shows as it fades in.
			Prop("Text").Instance.GetComponentInChildren<QuestText>().SetText(credits[i]);
			yield return Prop("Text").Fade(0,1f,1f,eEaseCurve.InOutSmooth);
			// Each card takes 1 + 3 + 1 + 0.5 = 5.5 seconds, so the twelve cards run for 66
			// seconds.
			yield return E.Wait(3f);
			yield return Prop("Text").Fade(1,0f,1f,eEaseCurve.InOutSmooth);
			yield return E.Wait(0.5f);
		}
		SystemAudio.StopMusic(1f);
		yield return E.Wait(0.5f);
		yield return E.ChangeRoom(PowerScript.R.Hall);
		yield return E.Break;
	}
}
