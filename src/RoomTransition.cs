using System.Collections;
using PowerTools;
using PowerTools.Quest;
using PowerScript;

/// <summary>
/// Passage between the ending and the credits.
/// </summary>
public class RoomTransition : RoomScript<RoomTransition>
{
	IEnumerator OnEnterRoomAfterFade()
	{
		yield return E.ChangeRoom(R.Credits);
	}
}
