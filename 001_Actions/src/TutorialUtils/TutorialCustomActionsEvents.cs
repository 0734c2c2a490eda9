/*
 * Tutorial steps as serializable custom actions, each overriding one of three hooks: a coroutine
 * taking the GameController, a blocking coroutine taking the InstanceController, or a plain method
 * taking the InstanceController. Most highlight steps follow one sequence. They save a view's
 * parent and move it under MainMenu.inst.highlightNode with world position kept, so it draws above
 * the rest of the menu without moving on screen. They then play an animator trigger, often
 * restrict touches to that view, and wait for a click, any tap or a fixed BattleWait. Afterwards
 * they reset the trigger, lift the restriction and restore the saved parent. Public fields carry
 * matching indices on AbilityAttrib and MessagePackMember.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace TutorialUtils
{
    [Serializable]
    public class HighLightMana : AnimationCustomAction
    {
        [AbilityAttrib(0)]
        [MsgPack.Serialization.MessagePackMember(0)]
        public string state = "Low";

        /// <summary>
        /// Zooms the abilities canvas, then waits at least one second before it accepts the tap
        /// that ends the step. After the tap it clears dialogue bubbles and zooms out, waiting 0.8
        /// s before resetting the dim state.
        /// </summary>
        public override IEnumerator ActivateBlocking(InstanceController ic)
        {
            Animator cardLayoutAnimator = MainHud.instance.abilitiesCanvas.GetComponent<Animator>();

            cardLayoutAnimator.SetTrigger("Zoom");

            yield return new BattleWait(1f);

            // Resumes on the next event from the view's tap stream, so the zoom stays on screen
            // for as long as the player takes to tap.
            yield return new WaitForStreamEvent(ic.view.TapStream());

            DialogueController.inst.bubbles.Clear();
            cardLayoutAnimator.SetTrigger("ZoomOut");

            yield return new BattleWait(0.8f);

            // Ends with the same DimState value that CardInfoOpen sets when it finishes.
            MainMenu.inst.dimState.value = new DimState(0, 0.2f, -1, true);

            yield break;
        }

    }

    [Serializable]
    public class CardInfoOpen : AnimationCustomAction
    {
        /// <summary>
        /// Shows the card UI and makes every non-zombie ability card glow. It then waits for a tap
        /// on any one of them, and finally returns all of them to Idle.
        /// </summary>
        public override IEnumerator Activate(GameController gc)
        {
            var ic = gc.primalBody.instanceController;

            ic.hud.ShowUI(UIVisibilityState.cards);

            var cards = ic.hud.abilityIconsNode.elements.Where(val => !val.isZombie).ToList();
            var streams = new List<IEmptyStream>();

            var battleCards = new List<BattleCardView>();

            foreach (var val in cards)
            {
                // Each element is treated as a BattleCardView; its tap stream is collected so any
                // card can end the wait.
                var card = val as BattleCardView;

                battleCards.Add(card);

                card.animator.SetTrigger("BrightGlow");
                streams.Add(card.tapCatcher.stream);
            }

            // WaitForFirst resumes when any one of the collected streams fires; the callback
            // ignores which card it was.
            yield return new WaitForFirst(streams, _ => { });

            // Resets every collected card, including the ones that were not tapped.
            battleCards.ForEach(val => val.animator.SetTrigger("Idle"));

            MainMenu.inst.dimState.value = new DimState(0, 0.2f, -1, true);
        }
    }

    [Serializable]
    public class HighlightEnemy : AnimationCustomAction
    {
        [AbilityAttrib(0)]
        [MsgPack.Serialization.MessagePackMember(0)]
        public int slot;

        /// <summary>
        /// Returns at once, with no waiting. The highlight effect on the enemy in the given slot
        /// stays until the next tap, when the one-shot listener recycles its proxy.
        /// </summary>
        public override void Activate(InstanceController ic)
        {
            var proxy = ic.view.ApplyEffectToEnemy("highlight_enemy", slot);
            StreamAPI.Once(ic.view.TapStream()).Listen(proxy.Recycle);
        }
    }

    [Serializable]
    public class HighlighMarker : AnimationCustomAction
    {
        [AbilityAttrib(0)]
        [MsgPack.Serialization.MessagePackMember(0)]
        public string matkerId = string.Empty;

        /// <summary>
        /// Finds the local-map marker by id and lifts it into the highlight node with a "hilight"
        /// trigger. It limits touches to that marker and waits for a click on its button, then
        /// returns it to idle and to its saved parent.
        /// </summary>
        public override IEnumerator Activate(GameController gc)
        {
            var localMap = LocalMapView.Instance;
            var marker = localMap.mapView.FindMarker(matkerId);


            // The parent is kept so the marker can go back into its map hierarchy once the click
            // arrives.
            var parent = marker.transform.parent;

            marker.transform.SetParent(MainMenu.inst.highlightNode.transform, true);
            marker.animator.SetTrigger("hilight");

            MainMenu.TouchRestrict(true, marker.gameObject, textType: TouchRestrictor.HighlihterTextType.NoText);

            yield return new WaitForStreamEvent(ZergEngineTools.ClickStream(marker.button));

            marker.animator.SetTrigger("idle");

            MainMenu.TouchRestrictOff();
            marker.transform.SetParent(parent);
        }
    }

    [Serializable]
    public class HighlighRandomMarker : AnimationCustomAction
    {
        [AbilityAttrib(0)]
        [MsgPack.Serialization.MessagePackMember(0)]
        public string matkerId = "last";
        [AbilityAttrib(1)]
        [MsgPack.Serialization.MessagePackMember(1)]
        public bool isNotWaitTap;
        [AbilityAttrib(2)]
        [MsgPack.Serialization.MessagePackMember(2)]
        public string trigger = string.Empty;

        public override IEnumerator Activate(GameController gc)
        {
            // If the Random menu is not showing yet, the step waits for the first menu state whose
            // category is Random before it touches RandomMapView.
            if (MainMenu.getCurrentState.value.category != MenuCategory.Random)
            {
                yield return new WaitForStreamEvent(MainMenu.getCurrentState.Where(val => val.category == MenuCategory.Random).Once());
            }


            // With the default "last", picks the first marker whose reload date value is not
            // earlier than the primal body's current time. Any other value looks up the marker
            // whose slot id matches. The id lookup returns null when no marker matches, and the
            // action then ends without highlighting anything.
            var marker = matkerId != "last"
                ? RandomMapView.Instance.Markers.FirstOrDefault(val => val.SlotData.id == matkerId)
                : RandomMapView.Instance.Markers.First(val => val.SlotData.reloadDate.value >= gc.primalBody.GetNow());

            if (marker == null)
            {
                yield break;
            }

            var parent = marker.transform.parent;

            marker.transform.SetParent(MainMenu.inst.highlightNode.transform, true);
            // An empty trigger falls back to "tutorial", so the default plays the tutorial
            // animation.
            marker.animator.SetTrigger(string.IsNullOrEmpty(trigger) ? "tutorial" : trigger);

            MainMenu.TouchRestrict(true, marker.gameObject, textType: TouchRestrictor.HighlihterTextType.NoText);

            // When isNotWaitTap is set, the highlight lasts a fixed 3 s instead of waiting for a
            // click on the marker's startLevel button.
            if (isNotWaitTap)
            {
                yield return new BattleWait(3);
            }
            else
            {
                yield return new WaitForStreamEvent(ZergEngineTools.ClickStream(marker.startLevel));
            }

            marker.animator.SetTrigger("idle");

            MainMenu.TouchRestrictOff();
            marker.transform.SetParent(parent);
        }
    }

    [Serializable]
    public class ShowQuestWindow : AnimationCustomAction
    {
        /// <summary>
        /// Waits one second, then waits for as long as any popup is open. This ensures the Quests
        /// popup opens only once nothing else is showing.
        /// </summary>
        public override IEnumerator Activate(GameController gc)
        {
            yield return new BattleWait(1f);
            yield return new WaitWhile(() => PopupController.inst.current.value != PopupType.None);

            PopupController.Show(PopupType.Quests, string.Empty);
        }
    }

    [Serializable]
    public class HighLightPendingQuest : AnimationCustomAction
    {
        /// <summary>
        /// Highlights the first pending quest row for a fixed 3 s. Its skip-wait button is disabled
        /// for the whole highlight and re-enabled afterwards.
        /// </summary>
        public override IEnumerator Activate(GameController gc)
        {
            var view = QuestMenu.instance.pendingGrid.elements.First() as SkipQuestUI;
            var parent = view.transform.parent;

            view.skipWaitButton.interactable = false;

            view.transform.SetParent(MainMenu.inst.highlightNode.transform, true);

            MainMenu.TouchRestrict(true, view.gameObject, true, textType: TouchRestrictor.HighlihterTextType.NoText);

            yield return new BattleWait(3f);

            MainMenu.TouchRestrictOff();

            view.transform.SetParent(parent, true);
            view.skipWaitButton.interactable = true;
        }
    }

    [Serializable]
    public class RandomMarkersAppear : AnimationCustomAction
    {
        /// <summary>
        /// Starts 0.3 s after activation, then plays "appear" with a spawn sound on each marker
        /// that is not reloading, 0.5 s apart. For example, three such markers finish 1.8 s after
        /// the start. The Where query is lazy, so reload state is read during the loop rather than
        /// before the first wait.
        /// </summary>
        public override IEnumerator Activate(GameController gc)
        {
            yield return new BattleWait(0.3f);

            var markers = RandomMapView.Instance.Markers.Where(val => !val.SlotData.isReloading.value);
            foreach (var marker in markers)
            {
                marker.animator.SetTrigger("appear");

                SoundManager.PlaySoundUI("NodeSpawn");

                yield return new BattleWait(0.5f);
            }
        }

        /// <summary>
        /// Marks the random-explore tutorial as triggered on the root's tutorialCustomTrigger.
        /// </summary>
        public override void Activate(InstanceController ic)
        {
            ic.root.tutorialCustomTrigger.randomExploreTutorial.value = true;
        }
    }

    [Serializable]
    public class RandomMarkerHardHighlight : AnimationCustomAction
    {
        /// <summary>
        /// Looks for an easy marker and a hard marker of the same color and alternates a "tutorial"
        /// pulse between them three times, 0.5 s each.
        /// </summary>
        public override IEnumerator Activate(GameController gc)
        {
            yield return new BattleWait(0.3f);

            LevelSlotView easyMarker = null;
            LevelSlotView hardMarker = null;
            // Color indices are scanned from 3 down to 0. At each index, ?? keeps the marker found
            // at an earlier index when none has this color. The loop stops at the first index
            // where both found markers share a color. For example, easy only at 2 and hard at 2
            // and 1: index 3 finds nothing, index 2 finds both with color 2, and the loop breaks.
            // Without a shared color, each variable keeps the last match found, which is the one
            // with the lowest index.
            for (int i = 3; i >= 0; i--)
            {
                easyMarker = RandomMapView.Instance.Markers.FirstOrDefault(val => val.SlotData.difficulty == Difficulty.Easy && (int)val.SlotData.collor == i) ?? easyMarker;
                hardMarker = RandomMapView.Instance.Markers.FirstOrDefault(val => val.SlotData.difficulty == Difficulty.Hard && (int)val.SlotData.collor == i) ?? hardMarker;

                if (easyMarker != null && hardMarker != null && easyMarker.SlotData.collor == hardMarker.SlotData.collor)
                {
                    break;
                }
            }

            var parentEasy = easyMarker.transform.parent;
            var parentHard = hardMarker.transform.parent;

            easyMarker.transform.SetParent(MainMenu.inst.highlightNode.transform, true);
            hardMarker.transform.SetParent(MainMenu.inst.highlightNode.transform, true);

            MainMenu.TouchRestrict(true, easyMarker.gameObject, textType: TouchRestrictor.HighlihterTextType.NoText);
            MainMenu.TouchRestrict(true, hardMarker.gameObject, textType: TouchRestrictor.HighlihterTextType.NoText);

            // Three rounds of easy-then-hard, 0.5 s each, give 3 s of alternation before both
            // return to idle.
            for (int i = 0; i < 3; i++)
            {
                easyMarker.animator.SetTrigger("tutorial");
                hardMarker.animator.SetTrigger("idle");

                yield return new BattleWait(0.5f);

                easyMarker.animator.SetTrigger("idle");
                hardMarker.animator.SetTrigger("tutorial");

                yield return new BattleWait(0.5f);
            }

            easyMarker.animator.SetTrigger("idle");
            hardMarker.animator.SetTrigger("idle");

            MainMenu.TouchRestrictOff();

            easyMarker.transform.SetParent(parentEasy);
            hardMarker.transform.SetParent(parentHard);
        }
    }

    [Serializable]
    public class WaitWindowClose : AnimationCustomAction
    {
        [AbilityAttrib(0)]
        [MsgPack.Serialization.MessagePackMember(0)]
        public string window = string.Empty;

        /// <summary>
        /// After one second, compares the current popup's name with window. If they match, the step
        /// waits until the current popup changes; otherwise it ends at once. For example, window
        /// "Quests" with PopupType.Quests open waits until that popup closes or is replaced.
        /// </summary>
        public override IEnumerator Activate(GameController gc)
        {
            yield return new BattleWait(1f);

            if (PopupController.inst.current.value.ToString() == window)
            {
                // The popup type is captured first, so the wait ends on any change of popup, not
                // only on a close.
                var current = PopupController.inst.current.value;
                yield return new WaitWhile(() => PopupController.inst.current.value == current);
            }
        }
    }

    [Serializable]
    public class QuestButtonAppear : AnimationCustomAction
    {
        /// <summary>
        /// Plays the quest-unlock intro prefab for 1.8 s, centred on the main menu, then destroys
        /// it and plays the quest button's "appear" with a sound. It adds 0.45 s at the end so the
        /// animation finishes before the next step starts.
        /// </summary>
        public override IEnumerator Activate(GameController gc)
        {
            yield return new BattleWait(.5f);

            GameObject _introPrefab = UnityEngine.Object.Instantiate(Resources.Load("Prefabs/UI/Quest/Quests_unlock_intro")) as GameObject;
            _introPrefab.transform.SetParent(MainMenu.inst.gameObject.transform);
            // Moving the prefab to last sibling draws it above the other children of the main
            // menu.
            _introPrefab.transform.SetAsLastSibling();
            _introPrefab.transform.localPosition = Vector3.zero;
            _introPrefab.transform.localScale = Vector3.one;
            _introPrefab.transform.GetComponent<RectTransform>().anchoredPosition = Vector2.zero;

            yield return new BattleWait(1.8f);

            UnityEngine.Object.Destroy(_introPrefab);

            var questButton = MainMenu.inst.questsButton.GetComponent<QuestButton>();
            questButton.SetTrigger("appear");
            SoundManager.PlaySoundUI("QuestIconAppear");

            yield return new BattleWait(0.45f);

        }

        /// <summary>
        /// Initializes quests, sets the quest tutorial flag and sends a DisableTutorMessage with
        /// tutorId "questTutorial".
        /// </summary>
        public override void Activate(InstanceController ic)
        {
            ic.root.questController.InitQuests();
            ic.root.tutorialCustomTrigger.questTutorial = true;

            new DisableTutorMessage() { tutorId = "questTutorial" }.Send();
        }
    }

    [Serializable]
    public class ForcePressQuestButton : AnimationCustomAction
    {
        /// <summary>
        /// Lifts the quest button into the highlight node, makes it blink and interactable, and
        /// waits for its click. It then restores the parent; the button stays interactable.
        /// </summary>
        public override IEnumerator Activate(GameController gc)
        {
            var questButton = MainMenu.inst.questsButton.GetComponent<QuestButton>();
            var origin = questButton.transform.parent;

            questButton.transform.SetParent(MainMenu.inst.highlightNode.transform, true);
            questButton.SetTrigger("blink");

            questButton.button.interactable = true;

            yield return new WaitForStreamEvent(ZergEngineTools.ClickStream(questButton.button));

            questButton.transform.SetParent(origin);
        }
    }

    [Serializable]
    public class ForcePressChapterButton : AnimationCustomAction
    {
        /// <summary>
        /// Same pattern for the chapters button, whose Animator and Button are fetched from its
        /// GameObject. Here the trigger is reset to idle after the parent is restored.
        /// </summary>
        public override IEnumerator Activate(GameController gc)
        {
            var questButton = MainMenu.inst.chaptersButton;
            var origin = questButton.transform.parent;

            questButton.transform.SetParent(MainMenu.inst.highlightNode.transform, true);

            var anim = questButton.GetComponent<Animator>();
            anim.SetTrigger("blink");

            yield return new WaitForStreamEvent(ZergEngineTools.ClickStream(questButton.GetComponent<Button>()));

            questButton.transform.SetParent(origin);
            anim.SetTrigger("idle");
        }
    }

    [Serializable]
    public class CardManaPulse : AnimationCustomAction
    {
        [MsgPack.Serialization.MessagePackMember(0)]
        public CollorType color;

        /// <summary>
        /// Pulses "ManaHighlight" on the first ability card whose color matches. The pulse runs up
        /// to 3 s and any touch ends it early. When no card has that color, the step ends without
        /// animating.
        /// </summary>
        public override IEnumerator ActivateBlocking(InstanceController ic)
        {
            var battleabilities = ic.hud.abilityIconsNode.elements.Select(val => val.GetComponent<BattleCardView>()).Where(val => val != null && val.AbilityContainer.color == color).ToList();
            // Only the first matching card's Animator is used, even if several cards share the
            // color.
            var anim = battleabilities.Select(val => val.GetComponent<Animator>()).FirstOrDefault();

            if (anim == null)
            {
                yield break;
            }

            anim.SetTrigger("ManaHighlight");
            yield return new BattleWaitSkippable(3f, InputController.instance.anyTouch);
            anim.SetTrigger("idle");
        }
    }

    [Serializable]
    public class SkipTimerAnimation : AnimationCustomAction
    {
        /// <summary>
        /// Disables the start button of the "TutorialRandomLevel" marker during a one-second delay.
        /// It then opens the PreviewLevel popup with that marker's slot data and re-enables the
        /// button.
        /// </summary>
        public override IEnumerator ActivateBlocking(InstanceController ic)
        {
            var view = RandomMapView.Instance.Markers.FirstOrDefault(val => val.SlotData.id == "TutorialRandomLevel");
            view.startLevel.interactable = false;

            yield return new BattleWait(1f);

            PopupController.Show<ILevelState>(PopupType.PreviewLevel, view.SlotData);

            view.startLevel.interactable = true;
        }
    }

    [Serializable]
    public class AddBooster : AnimationCustomAction
    {
        [AbilityAttrib(0)]
        [MsgPack.Serialization.MessagePackMember(0)]
        public List<string> ids;

        public override IEnumerator ActivateBlocking(InstanceController ic)
        {
            // A single id is used directly; with several, TutorialCustomTrigger.GetBoosterId
            // chooses among them for this root.
            string id = ids.Count == 1 ? ids[0] : TutorialCustomTrigger.GetBoosterId(ic.root, ids);

            var card = ic.root.MaterializeCard(id);

            // If the instance already holds this consumable, the card is applied and logged, and
            // the step ends without adding a second copy or rebinding the HUD.
            var consumale = Utils.GetElementById(ic.consumables, id);
            if (consumale != null)
            {
                card.Apply(ic.root);
                AnalyticsUtils.Boosters("AddBooster", card.id, "tutorial", string.Empty, ComeType.income, 1);
                yield break;
            }


            card.Apply(ic.root);
            AnalyticsUtils.Boosters("AddBooster", card.id, "tutorial", string.Empty, ComeType.income, 1);

            // For a new booster, the container from the root's available cards supplies the
            // implementation added to the instance's consumables.
            var c = ic.root.availableCards.FirstOrDefault(c1 => c1.id == id) as ConsumableContainer;
            ic.consumables.Add(c.implementation);


            // Marks the booster unused in this instance before the HUD rebinds, so the new view
            // reflects it.
            ic.consumablesUsed[card.id] = false;
            ic.hud.BindConsumables();
        }
    }

    [Serializable]
    public class BoosterHighLight : AnimationCustomAction
    {
        [AbilityAttrib(0)]
        [MsgPack.Serialization.MessagePackMember(0)]
        public List<string> ids;

        public override IEnumerator ActivateBlocking(InstanceController ic)
        {
            // Uses the same id rule as AddBooster, so both steps take the same path for the same
            // ids.
            string id = ids.Count == 1 ? ids[0] : TutorialCustomTrigger.GetBoosterId(ic.root, ids);

            var view = Utils.GetElementById(ic.hud.boosterViews, id);
            var origin = view.transform.parent;
            // Goes under topMostNode rather than the highlight node, and without a touch
            // restriction.
            view.transform.SetParent(MainMenu.inst.topMostNode.transform, true);
            view.anim.SetTrigger("blink");

            yield return new WaitForStreamEvent(ZergEngineTools.ClickStream(view.buton));

            var act = new Actions.UseConsumable(Utils.GetElementById(ic.consumables, id));
            // The UseConsumable action runs to completion through CoroProcess before the view
            // stops blinking and returns to its parent. The used id is then stored as
            // lastBoosterUsedId.
            yield return new CoroProcess(act.ApplyCoro(ic), null);
            view.anim.SetTrigger("idle");
            view.transform.SetParent(origin);
            ic.root.tutorialCustomTrigger.lastBoosterUsedId = id;
        }
    }

    [Serializable]
    public class OpenWindowForResurrect : AnimationCustomAction
    {
        /// <summary>
        /// Clears the last input on the primal body's instance controller, then evaluates the
        /// ShowWannaResurrection action on gc.ic, all in one frame.
        /// </summary>
        public override IEnumerator Activate(GameController gc)
        {
            gc.primalBody.instanceController.ClearLastInput();
            gc.ic.EvaluateAction(new Actions.ShowWannaResurrection());

            yield break;
        }

    }

    [Serializable]
    public class ReplaceMarkerToColor : AnimationCustomAction
    {
        [AbilityAttrib(0)]
        [MsgPack.Serialization.MessagePackMember(0)]
        public LocationType marketType;
        [AbilityAttrib(1)]
        [MsgPack.Serialization.MessagePackMember(1)]
        public CollorType color;

        /// <summary>
        /// Sends a ReplaceMarkerToColorSync with the configured marker type and color through
        /// GameController.instance.Sync, then ends without waiting.
        /// </summary>
        public override IEnumerator ActivateBlocking(InstanceController ic)
        {
            GameController.instance.Sync(new ReplaceMarkerToColorSync()
            {
                markerType = marketType,
                color = color
            });

            yield break;
        }

    }

    [Serializable]
    public class UnlockSets : AnimationCustomAction
    {
        /// <summary>
        /// Unlocks every build-set button after the first, which is index 0 and is left unchanged.
        /// Each button becomes interactable, spawns an unlock effect, hides its lock image and
        /// shows the set text at the same index. setText is indexed alongside buttons, so it must
        /// be at least as long.
        /// </summary>
        public override IEnumerator Activate(GameController gc)
        {
            yield return new BattleWait(.5f);
            BuildView buildView = BuildView.instance;

            List<AnimatedToggleButton> buttons = buildView.buildButtons.ToList();
            List<Text> setText = buildView.setText.ToList();
            List<GameObject> sparkles = new List<GameObject>();
            for (var i = 1; i < buttons.Count; i++)
            {
                buttons[i].GetComponent<Button>().interactable = true;
                GameObject animPrefab = UnityEngine.Object.Instantiate(Resources.Load("Prefabs/UI/Build/Set_unlock_fx")) as GameObject;
                animPrefab.transform.SetParent(buttons[i].transform);
                // The effect sits 75 units right of the button's pivot; each button takes 0.3 s,
                // so four buttons give 0.9 s of unlocking.
                animPrefab.transform.localPosition = new Vector3(75, 0, 0);
                animPrefab.transform.localScale = Vector3.one;
                animPrefab.GetComponentInChildren<Animator>().SetTrigger("unlock");
                sparkles.Add(animPrefab);
                yield return new BattleWait(.1f);
                buttons[i].lockImage.SetActiveSafe(false);
                setText[i].SetActiveSafe(true);
                yield return new BattleWait(.2f);
            }
            // One more second lets the last effects play before all spawned effects are destroyed.
            yield return new BattleWait(1f);
            foreach (var item in sparkles.ToList())
            {
                UnityEngine.Object.Destroy(item);
            }
        }
    }

    [Serializable]
    public class CompleteCampaign : AnimationCustomAction
    {
        /// <summary>
        /// Instantiates the CompleteCampaign prefab in the popup windows node, centred at native
        /// image size. The step does not destroy it.
        /// </summary>
        public override IEnumerator Activate(GameController gc)
        {
            GameObject _prefabInfo = UnityEngine.Object.Instantiate(Resources.Load("Prefabs/UI/Map/CompleteCampaign")) as GameObject;
            _prefabInfo.transform.SetParent(PopupController.inst.windowsNode.transform);
            _prefabInfo.transform.localPosition = Vector3.zero;
            _prefabInfo.transform.localScale = Vector3.one;
            _prefabInfo.GetComponent<Image>().SetNativeSize();
            yield break;
        }
    }

    [Serializable]
    public class MarkerTimerBonusAppear : AnimationCustomAction
    {
        [AbilityAttrib(0)]
        [MsgPack.Serialization.MessagePackMember(0)]
        public string markerId = string.Empty;

        public override IEnumerator Activate(GameController gc)
        {
            // A marker id not found on the local map ends the step without any change.
            var marker = LocalMapView.Instance.mapView.FindMarker(markerId);
            if (marker == null)
            {
                yield break;
            }

            // The marker's button stays disabled through the appear and tutorial animations and is
            // re-enabled only just before the wait for a touch.
            marker.button.interactable = false;

            var origin = marker.transform.parent;

            marker.transform.SetParent(MainMenu.inst.highlightNode.transform, true);

            yield return new BattleWait(.3f);

            // The sync carries the marker's index among the markers of chapter 0; IndexOf gives -1
            // if its state is not in that list.
            GameController.instance.Sync(new SyncMarkerBonusTimer()
            {
                markerIndex = gc.primalBody.chapters[0].markers.IndexOf(marker.state)
            });

            marker.bonusTimerContent.GetComponent<Animator>().SetTrigger("appear");

            // The "tutorial" trigger fires 0.54 s after "appear", then the step waits for any
            // touch before resetting to idle and restoring the parent.
            yield return new BattleWait(.54f);

            marker.bonusTimerContent.GetComponent<Animator>().SetTrigger("tutorial");

            yield return new BattleWait(.05f);

            marker.button.interactable = true;

            yield return new WaitForStreamEvent(InputController.instance.anyTouch);

            marker.bonusTimerContent.GetComponent<Animator>().SetTrigger("idle");
            marker.transform.SetParent(origin, true);
        }
    }
}
