using System.Collections;
using PowerTools;
using PowerTools.Quest;
using PowerScript;

/// <summary>
/// Handlers for the Master character: interacting walks the player over and opens D.WithMaster, and
/// looking only turns the player toward the click.
/// </summary>
public class CharacterMaster : CharacterScript<CharacterMaster>
{
	public IEnumerator OnInteract()
	{
		// The player walks and turns to the click before Master faces right, so the talk starts
		// face to face.
		yield return C.WalkToClicked();
		yield return C.FaceClicked();
		yield return C.Master.FaceRight();
		// Start is not yielded, so the dialog tree opens and this coroutine ends.
		D.WithMaster.Start();
		yield return E.Break;
	}

	IEnumerator OnUseInv(IInventory item)
	{
		yield return E.Break;
	}

	IEnumerator OnLookAt()
	{
		yield return C.FaceClicked();
		yield return E.Break;
	}

}
