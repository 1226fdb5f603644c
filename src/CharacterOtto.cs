using System.Collections;
using PowerTools;
using PowerTools.Quest;
using PowerScript;

/// <summary>
/// Handlers for the Otto character; interacting, using an item or looking each only yield E.Break.
/// </summary>
public class CharacterOtto : CharacterScript<CharacterOtto>
{
	IEnumerator OnInteract()
	{
		yield return E.Break;
	}

	IEnumerator OnUseInv(IInventory item)
	{
		yield return E.Break;
	}

	IEnumerator OnLookAt()
	{
		yield return E.Break;
	}
}
