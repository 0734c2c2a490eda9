/*
 * Tutorial animation steps run as coroutines. AnimationChapterUnlock finds the chapter cell
 * flagged onAnim and shifts the list for cells past index 2. It moves the cell under the highlight
 * node to play its unlock animation, ungreys it, selects it, and tags its start button as the
 * "ChapterStartButton" tutorial target. It then returns the cell to its original parent and
 * sibling position. AnimDailyUnlock opens the daily reward popup and waits 2.5 seconds.
 */
using System.Collections;
using System.Linq;
using UnityEngine;

namespace TutorialUtils
{
    [System.Serializable]
    public class AnimationChapterUnlock : AnimationCustomAction
    {
        public override IEnumerator Activate(GameController gc)
        {
            ChapterList chapterList = PopupController.GetWindow<ChapterList>();
            var chapter = chapterList.GetComponentsInChildren<ChapterCell>().FirstOrDefault(val => (bool)(val.onAnim == true));

            yield return new BattleWait(0.5);

            // If no cell is flagged, the step only waits and ends.
            if (chapter != null)
            {
                var oldParent = chapter.transform.parent.transform;
                if (chapter.index > 2)
                {
                    yield return new BattleWait(0.2f);
                    var newOld = oldParent.parent.transform as RectTransform;
                    // Moves the list's container 400 units left for chapters past index 2.
                    newOld.anchoredPosition = new UnityEngine.Vector2(-400, 0);
                }
                var visiblePart = chapter.transform;
                yield return new BattleWait(0.3f);
                // The sibling index is saved so the cell can return to the same place in the list
                // order.
                var siblingIndex = visiblePart.GetSiblingIndex();
                // worldPositionStays keeps the cell on screen where it was while it is drawn under
                // the highlight node.
                visiblePart.SetParent(MainMenu.inst.highlightNode.transform, true);
              
                chapter.OnEnableAnim();
                yield return new BattleWait(0.59f);
                chapter.SetGray(false);
                yield return new BattleWait(2.19f);
                chapterList.currentSelection.value = gc.primalBody.chapters[chapter.index].id;
                chapter.OnEnableButton();
                // GetOrAddComponent reuses an existing TutorialTarget instead of adding a second
                // one.
                var target = chapter.startButton.gameObject.GetOrAddComponent<TutorialTarget>();
                target.tutorialId = "ChapterStartButton";
                target.rect = target.transform as RectTransform;
                target.click = target.GetComponent<UnityEngine.UI.Button>();
                visiblePart.SetParent(oldParent, true);
                visiblePart.SetSiblingIndex(siblingIndex);
                // Disabling and re-enabling one frame later runs the cell's OnDisable and OnEnable
                // again in its restored position.
                visiblePart.gameObject.SetActiveSafe(false);
                yield return new UnityEngine.WaitForEndOfFrame();
                visiblePart.gameObject.SetActiveSafe(true);
            }
        }
    }
    [System.Serializable]
    public class AnimDailyUnlock : AnimationCustomAction
    {
        public override IEnumerator Activate(GameController gc)
        {
            var dailyWindow = PopupController.Show<string>(PopupType.DailyReward, string.Empty) as DailyRewardView;

            yield return new BattleWait(2.5f);
            var reward = dailyWindow.dailyImages[dailyWindow.curIndexImage];
        }
    }
}
