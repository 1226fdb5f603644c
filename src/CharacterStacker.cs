using System.Collections;
using PowerTools;
using PowerTools.Quest;
using PowerScript;

/// <summary>
/// Stacker's only handler, using an item on it, just yields E.Break.
/// </summary>
public class CharacterStacker : CharacterScript<CharacterStacker>
{
	IEnumerator OnUseInv(IInventory item)
	{
		yield return E.Break;
	}
}
