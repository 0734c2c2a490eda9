/*
 * Tutorial steps for the main menu. Each class is a serializable action whose fields are filled
 * from data by MessagePack key and ability-attribute index. Most steps follow one cycle. They set
 * the dim to 0.5 and move a UI element under the highlight node so it shows above the dim. Touches
 * are then limited to that element and the step waits on a click or drag stream. Afterwards the
 * element goes back to its parent and the dim is set to 0.3. Fields such as menu and type hold
 * enum member names and go through Enum.Parse, which throws on a name that is not a member.
 */
using System;
using System.Linq;
using System.Collections;
using MsgPack.Serialization;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Tacticsoft;

namespace TutorialUtils
{

[Serializable]
public partial class ShowTab : AnimationCustomAction
{
	[AbilityAttrib(0)]
	[MessagePackMember(0)]
	public string id;
	
	public ShowTab()
	{
	}
	
	public override void Activate(InstanceController ic)
	{
		// Enum.Parse is case-sensitive here and throws if id is not a MenuCategory member name.
		MenuCategory menuCategory = (MenuCategory)Enum.Parse(typeof(MenuCategory), id);
		MainMenu.ForceTab(menuCategory);
	}
}

[Serializable]
public partial class ShowMenu : AnimationCustomAction
{
	[AbilityAttrib(0)]
	[MessagePackMember(0)]
	public string menu;
	[AbilityAttrib(1)]
	[MessagePackMember(1)]
	public string id;
	
	public ShowMenu()
	{
	}
	
	/// <summary>
	/// Loads the screen for menu with id as its argument, then blinks the tutorial item registered
	/// under the same menu key; the coroutine ends when that blink process does.
	/// </summary>
	public override IEnumerator Activate(GameController gc)
	{
		MenuCategory menuCategory = (MenuCategory)Enum.Parse(typeof(MenuCategory), menu);
		MainMenu.LoadScreen(menuCategory, false, id, null, 0f, false);
		yield return new UIProcess(MainMenu.inst.restrictor.BlinkOn(MainMenu.GetTutorialItem(menu).rect), gc);
	}
}

[Serializable]
public partial class DragAndDropTutor : AnimationCustomAction
{
	
	public DragAndDropTutor()
	{
	}
	
	/// <summary>
	/// Teaches dragging a card into the build. It picks the first card not already in the build,
	/// checking abilities first and then passives. It then repeats highlight-card, wait-for-drag,
	/// highlight-target, wait-for-drop until the card lands on the drop target.
	/// </summary>
	public override IEnumerator ActivateBlocking(InstanceController ic)
	{
		var gc = GameController.instance;
		MainMenu.inst.dimState.value = new DimState(0.5f, 0.2f, -1, true);
		PrimalBody body = gc.primalBody;
		// NotSelected returns null when every available ability is already in the current build.
		string notSelected = NotSelected(body, CardType.Ability, body.availableAbilities);
		string dropTarget = "Woody_Card_Build";

		var buildView = (BuildView)MainMenu.currentScreen;
		RectTransform arrow;
		// Falls back to passives; notSelected can still be null here, and the check after the wait
		// handles that.
		if (notSelected == null)
		{
			notSelected = NotSelected(body, CardType.Passives, body.availablePassives);
			dropTarget = "rabbit_Card_Build";
			buildView.cardCategory.value = CardType.Passives;
			arrow = MonoBehaviour.Instantiate(Resources.Load<GameObject>("Prefabs/UI/tutor_arrow_friend")).GetComponent<RectTransform>();
			arrow.GetComponentInChildren<Animator>().SetTrigger("friends");
		}
		else
		{
			buildView.cardCategory.value = CardType.Ability;
			arrow = MonoBehaviour.Instantiate(Resources.Load<GameObject>("Prefabs/UI/tutor_arrow_abil")).GetComponent<RectTransform>();
			arrow.GetComponentInChildren<Animator>().SetTrigger("abilities");
		}
		
		arrow.transform.SetParent(MainMenu.inst.topMostNode.transform);
		arrow.transform.localScale = Vector3.one;
		// Parks the arrow far off-screen until the loop moves it to its anchor.
		arrow.transform.localPosition = Vector3.right * 999999;

		yield return new BattleWait(0.3f);
		// With no card left to teach, only the dim is lifted and the step ends.
		if (string.IsNullOrEmpty(notSelected))
		{
			MainMenu.inst.dimState.value = new DimState(0.3f, 0.2f, -1, true);
			yield break;
		}

		CardView target = MainMenu.GetTutorialItem(notSelected + "_Card") as CardView;
		TutorialTarget targetDrop = MainMenu.GetTutorialItem(dropTarget);
		if (target == null || targetDrop == null)
		{
			yield break;
		}
		TableViewCell tvCell = target.GetComponent<TableViewCell>();
		target.blockClick = true;
		DragListener dragListener = target.GetComponent<DragListener>();
		Transform draggedVisiblePart = target.transform;
		Transform originDragged = draggedVisiblePart.parent;
		// The world position is captured once, so each retry puts the card back at the same spot
		// after reparenting.
		var pos = draggedVisiblePart.position;
			
		dragListener.forceDrag = true;

		while (true)
		{
			// blockSetPosition stops the table cell from moving the card while it sits under the
			// highlight node.
			tvCell.blockSetPosition = true;
			tvCell.StopMove();
			arrow.anchoredPosition = Vector3.zero;

			draggedVisiblePart.SetParent(MainMenu.inst.highlightNode.transform, true);
			draggedVisiblePart.transform.position = pos;
			MainMenu.TouchRestrict(true, target.rect, true, TouchRestrictor.HighlihterTextType.Drag);
			yield return new WaitForStreamEvent(dragListener.dragStarted);
			arrow.transform.localPosition = Vector3.right * 99999;

			// Once dragging starts, the card returns to its own parent and the highlight passes to
			// the drop target.
			draggedVisiblePart.SetParent(originDragged, true);
			tvCell.blockSetPosition = false;

			Transform droppedVisiblePart = targetDrop.transform;
			MainMenu.inst.restrictor.Highlight(false, null);
			Transform originDropped = droppedVisiblePart.parent;
			droppedVisiblePart.SetParent(MainMenu.inst.highlightNode.transform, true);
			MainMenu.TouchRestrict(true, targetDrop.rect, true, TouchRestrictor.HighlihterTextType.Drop);

			var needBreak = false;
			// dragFinished reports the component the card was dropped on; only the target's game
			// object counts. A null or any other object ends this pass and the loop starts again.
			yield return new WaitForStreamEvent<Component>(dragListener.dragFinished, delegate(Component c)
			{
				if (c != null && c.gameObject == targetDrop.gameObject)
				{
					needBreak = true;
				}
			});
			droppedVisiblePart.SetParent(originDropped, true);

			MainMenu.inst.restrictor.Highlight(false, null);
			MainMenu.TouchRestrictOff();

			if (needBreak)
				break;
		}
		// Reapplies the cell's current anchored position through the cell now that position
		// updates are allowed again.
		tvCell.SetPosition(tvCell.GetComponent<RectTransform>().anchoredPosition);
		GameObject.Destroy(arrow.gameObject);
		tvCell.blockSetPosition = false;
		target.blockClick = false;
		dragListener.forceDrag = false;
		MainMenu.inst.dimState.value = new DimState(0.3f, 0.2f, -1, true);
			
		yield break;
	}

	/// <summary>
	/// Collects the ids already in the build for cardType, skipping empty cells. It sorts the
	/// available cards with unlocked first (false sorts before true), then by color, then by base
	/// cost. It returns the first id not in the build, or null. Example: build {A}, and sorted
	/// order A, C, B gives C.
	/// </summary>
	private static string NotSelected(PrimalBody body, CardType cardType, IEnumerable<CardContainerBase> bodyAvailableAbilities)
    {
        List<string> currAbil = (from cell in body.selectedDeck.value.currBuild(cardType) select cell.value into info where info != null select info.id).ToList<string>();

        List<string> potential = (from ab in bodyAvailableAbilities
            orderby !ab.unlocked, ab.color, ab.baseCost()
            select ab.id).ToList<string>();

        return (from s in potential
            where !currAbil.Contains(s)
            select s).FirstOrDefault<string>();
    }
}

[Serializable]
public partial class ForcePressMenu : AnimationCustomAction
{
	[AbilityAttrib(0)]
	[MessagePackMember(0)]
	public string menu;
	[AbilityAttrib(1)]
	[MessagePackMember(1)]
	public string id;
	
	public ForcePressMenu()
	{
	}
	
	/// <summary>
	/// Forces a press on a menu button, then opens that menu. A clone keeps the button's layout
	/// slot while the real button is lifted onto the highlight node with its animator off and its
	/// image set to white. After the click the clone is destroyed and the button goes back to its
	/// parent and sibling index.
	/// </summary>
	public override IEnumerator Activate(GameController gc)
	{
		var target = MainMenu.GetTutorialItem(menu);
		MainMenu.inst.dimState.value = new DimState(0.5f, 0.2f, -1, true);
		
		Transform dummyClone = MonoBehaviour.Instantiate(target.transform);
		int sibIndex = target.rect.transform.GetSiblingIndex();
		Transform origin = target.rect.parent;
		Vector2 pos = target.rect.anchoredPosition;
		Animator animator = target.rect.GetComponent<Animator>();
		animator.enabled = false;
		target.rect.GetComponent<Image>().color = Color.white;
		target.rect.transform.SetParent(MainMenu.inst.highlightNode.transform, true);
		// Reparenting keeps the world position, so the original anchored position is set again
		// here and once more after one frame.
		target.rect.anchoredPosition = pos;
		dummyClone.SetParent(origin);
		dummyClone.localScale = Vector3.one;
		dummyClone.SetSiblingIndex(sibIndex);
		MainMenu.TouchRestrict(true, target.rect, true, TouchRestrictor.HighlihterTextType.NoText);
		yield return null;
		target.rect.anchoredPosition = pos;
		yield return new WaitForStreamEvent(ZergEngineTools.ClickStream(target.toggleClick));
		MainMenu.TouchRestrictOff();

		GameObject.Destroy(dummyClone.gameObject);
		target.rect.transform.SetParent(origin);
		target.rect.transform.SetSiblingIndex(sibIndex);
		MainMenu.inst.dimState.value = new DimState(0.3f, 0.2f, -1, true);

		MenuCategory cat = (MenuCategory)Enum.Parse(typeof(MenuCategory), menu);
		MainMenu.LoadScreen(cat, false, id, null, 0f, false);
		// The animator is turned back on only after the new screen has been loaded.
		animator.enabled = true;

		yield return new UIProcess(MainMenu.inst.restrictor.BlinkOn(MainMenu.GetTutorialItem(menu).rect), gc);
	}
}

[Serializable]
public partial class WaitMenuCategory : AnimationCustomAction
{
	[AbilityAttrib(0)]
	[MessagePackMember(0)]
	public string menu;
	[AbilityAttrib(1)]
	[MessagePackMember(1)]
	public string cutscene;
	
	public WaitMenuCategory()
	{
	}
	
	/// <summary>
	/// Returns at once without waiting. It registers a one-time listener that pushes the cutscene
	/// the first time the menu state's category equals menu. The fade panel is hidden first.
	/// </summary>
	public override IEnumerator Activate(GameController gc)
	{
		MainMenu.inst.fadePanel.SetActiveSafe(false);
		MainMenu.getCurrentState
			.WhenOnce(val => val.category == (MenuCategory)Enum.Parse(typeof(MenuCategory), this.menu))
			.Listen(delegate
			{
				gc.PushCommand(new PlayCutscene(this.cutscene, false, true), false, false);
		});
		yield break;
	}
}

[Serializable]
public partial class ForceClickChest : AnimationCustomAction
{
	[AbilityAttrib(0)]
	[MessagePackMember(0)]
	public string type = "First";
	[AbilityAttrib(1)]
	[MessagePackMember(1)]
	public string id = string.Empty;
	
	public ForceClickChest()
	{
	}
	
	/// <summary>
	/// Picks the chest to highlight. A non-empty id matches by chest id. An empty type or "First"
	/// takes the first occupied slot. Any other type is parsed as a ChestStatus and must match the
	/// chest's cached status. Inactive chests are searched too; with no match the step ends at
	/// once.
	/// </summary>
	public override IEnumerator Activate(GameController gc)
	{
		MainMenu.inst.dimState.value = new DimState(0.5f, 0.2f, -1, true);
		ChestUI chestView = null;
		if (!string.IsNullOrEmpty(this.id))
		{
			chestView = MainMenu.inst.GetComponentsInChildren<ChestUI>(true).FirstOrDefault((ChestUI val) => val.id == this.id);
		}
		else
		{
			if (string.IsNullOrEmpty(this.type) || this.type == "First")
			{
				chestView = MainMenu.inst.GetComponentsInChildren<ChestUI>(true).FirstOrDefault((ChestUI val) => val.slotStatus != ChestSlotStatus.Free);
			}
			else
			{
				chestView = MainMenu.inst.GetComponentsInChildren<ChestUI>(true).FirstOrDefault((ChestUI val) => val.slotStatus != ChestSlotStatus.Free && val.cachedStatus == (ChestStatus)Enum.Parse(typeof(ChestStatus), type));
			}
		}
		if (chestView == null)
		{
			yield break;
		}
		Transform origin = chestView.gameObject.transform.parent;
		chestView.gameObject.transform.SetParent(MainMenu.inst.highlightNode.transform, true);
		MainMenu.TouchRestrict(true, chestView.gameObject, true, TouchRestrictor.HighlihterTextType.NoText);
		yield return new WaitForStreamEvent(ZergEngineTools.ClickStream(chestView.openButton, "TapButton"));
		chestView.gameObject.transform.SetParent(origin, true);
		MainMenu.TouchRestrictOff();
		MainMenu.inst.dimState.value = new DimState(0.3f, 0.2f, -1, true);
		yield break;
	}
}

[Serializable]
public partial class ForceQueueOpenChest : AnimationCustomAction
{
	
	public ForceQueueOpenChest()
	{
	}
	
	/// <summary>
	/// Runs the same highlight cycle on the StartToUnlock button of the MyChest popup; that window
	/// must be obtainable through PopupController.
	/// </summary>
	public override IEnumerator Activate(GameController gc)
	{
		var starter = PopupController.GetWindow<MyChest>().StartToUnlock;
		MainMenu.inst.dimState.value = new DimState(0.5f, 0.2f, -1, true);
		Transform origin = starter.transform.parent;
		starter.transform.SetParent(MainMenu.inst.highlightNode.transform, true);
		MainMenu.TouchRestrict(true, starter.gameObject, true, TouchRestrictor.HighlihterTextType.NoText);
		yield return new WaitForStreamEvent(ZergEngineTools.ClickStream(starter, "TapButton"));
		starter.gameObject.transform.SetParent(origin, true);
		MainMenu.TouchRestrictOff();
		MainMenu.inst.dimState.value = new DimState(0.3f, 0.2f, -1, true);
		yield break;
	}
}
		
[Serializable]
public partial class SkipAllChests : AnimationCustomAction
{
	
	public SkipAllChests()
	{
	}
	
	/// <summary>
	/// Calls TrySkip on each slot that holds a chest whose status value is 0; empty slots are
	/// passed over.
	/// </summary>
	public override IEnumerator Activate(GameController gc)
	{
		foreach (ChestSlot slot in gc.primalBody.chestSlotStatus)
		{
			if (slot.chest != null && slot.chest.Status(gc.primalBody).value == 0)
			{
				slot.chest.TrySkip(gc.primalBody, 0);
			}
		}
		yield break;
	}
}
}
