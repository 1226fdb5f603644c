using System.Collections;
using PowerTools;
using PowerTools.Quest;
using PowerScript;
using UnityEngine;

/// <summary>
/// Title menu: each prop is a menu entry, and its image follows the language.
/// </summary>
public class RoomTitle : RoomScript<RoomTitle>
{
	void OnEnterRoom()
	{
		Globals.TranslateImages();
	}

	IEnumerator OnInteractPropNew(IProp prop)
	{
		yield return E.ChangeRoom(R.Intro);
	}

	IEnumerator OnInteractPropLoad(IProp prop)
	{
		E.RestoreSave(1);
		yield return E.ConsumeEvent;
	}

	IEnumerator OnInteractPropOpt(IProp prop)
	{
		G.Options.Show();
		yield return E.ConsumeEvent;
	}

	IEnumerator OnInteractPropQuit(IProp prop)
	{
		Application.Quit();
		yield return E.ConsumeEvent;
	}
}
