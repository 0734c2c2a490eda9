/*
 * Sets up a chest-opening animation for one stored chest and exposes calls that jump the animator
 * between its states. Fill looks up the chest definition by id and shows only the bottom,
 * closed-top and opened-top images whose icon matches that definition. An icon outside the six
 * named sets leaves all eighteen images hidden.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class ChestOpenAnimation : MonoBehaviour
{
public Animator animator;
public Image freeBottom;
public Image woodenBottom;
public Image bronzeBottom;
public Image silverBottom;
public Image goldBottom;
public Image platinumBottom;
public Image freeTopClosed;
public Image woodenTopClosed;
public Image bronzeTopClosed;
public Image silverTopClosed;
public Image goldTopClosed;
public Image platinumTopClosed;
public Image freeTopOpened;
public Image woodenTopOpened;
public Image bronzeTopOpened;
public Image silverTopOpened;
public Image goldTopOpened;
public Image platinumTopOpened;
public void Fill(ChestStored chest)
{
		// First throws if no chest definition has this id.
		Chest currentChest = GameData.instance.chests.First(val => val.id == chest.id);

		freeBottom.SetActiveSafe(currentChest.icon == "free");
		freeTopClosed.SetActiveSafe(currentChest.icon =="free");
		freeTopOpened.SetActiveSafe(currentChest.icon == "free");

		woodenBottom.SetActiveSafe(currentChest.icon =="wooden");
		woodenTopClosed.SetActiveSafe(currentChest.icon == "wooden");
		woodenTopOpened.SetActiveSafe(currentChest.icon == "wooden");

		bronzeBottom.SetActiveSafe(currentChest.icon == "bronze");
		bronzeTopClosed.SetActiveSafe(currentChest.icon == "bronze");
		bronzeTopOpened.SetActiveSafe(currentChest.icon == "bronze");

		silverBottom.SetActiveSafe(currentChest.icon == "silver");
		silverTopClosed.SetActiveSafe(currentChest.icon == "silver");
		silverTopOpened.SetActiveSafe(currentChest.icon == "silver");

		goldBottom.SetActiveSafe(currentChest.icon == "gold");
		goldTopClosed.SetActiveSafe(currentChest.icon == "gold");
		goldTopOpened.SetActiveSafe(currentChest.icon == "gold");

		platinumBottom.SetActiveSafe(currentChest.icon == "platinum");
		platinumTopClosed.SetActiveSafe(currentChest.icon == "platinum");
		platinumTopOpened.SetActiveSafe(currentChest.icon == "platinum");
		animator.StopPlayback();
}

public void Open()
{
		animator.Play("chest_drop_opening");
}

public void ShowCard()
{
		// Layer -1 with normalized time 0 restarts the drop state from its beginning, even when it
		// is already playing.
		animator.Play("chest_drop_drop", -1, 0f);
}

public void Idle()
{
		animator.Play("chest_drop_end");
}

public void SkipShow()
{
		// The same drop state, but with normalized time 1, so it jumps straight to its final pose.
		animator.Play("chest_drop_drop", -1, 1f);
}
}
