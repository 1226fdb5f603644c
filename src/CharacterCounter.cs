/*
 * Handlers for the Counter character; looking at it or using an item on it does nothing beyond
 * yielding E.Break.
 */
using System.Collections;
using PowerTools;
using PowerTools.Quest;
using PowerScript;

public class CharacterCounter : CharacterScript<CharacterCounter>
{
	IEnumerator OnLookAt()
	{
		yield return E.Break;
	}

	IEnumerator OnUseInv(IInventory item)
	{
		yield return E.Break;
	}
}
