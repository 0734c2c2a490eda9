/*
 * Shows the level-up popup. Initialize subscribes to level changes and queues a ShowLevelUp
 * command with the new level and its max-HP gain. Fill then runs a coroutine that shows the
 * numbers, animates the HP gain and wires up OK. Clicks anywhere on the window feed clickStream,
 * which can cut each wait short. The OK handler grants gems at most once per level, using
 * lastLevelWithGem to track this.
 */
using System.Collections;
using DG.Tweening;
using UniRx;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class LevelUpNotify : PopupWindow<Tuple<int, int>>, IPointerClickHandler
{
    public GameObject content;
    public Text levelTitleText;
    public Text levelText;
    public Image hpIcon;
    public Text fullHpText;
    public Text diffHpText;
    public Text gemsRewardText;
    public Image fillXp;
    public Button ok;
    public Animator animator;

    private EmptyStream clickStream = new EmptyStream();
    private bool first = true;

    private System.IDisposable subscribeDisposable = Disposable.Empty;

    public void OnPointerClick(PointerEventData eventData)
    {
        clickStream.Send();
    }

    public override void Initialize(PrimalBody body)
    {
        connectionCollector.DisconnectAll();
        // Drops the previous level subscription so that repeated Initialize calls don't queue
        // duplicate popups.
        subscribeDisposable.Dispose();
        subscribeDisposable = body.level.ListenUpdates(l =>
        {
            // The HP gain is max HP at the new level minus max HP at the level before. For level 5
            // it is CalculateMaxHp(5) - CalculateMaxHp(4).
            gameController.PushCommand(new ShowLevelUp(l, primalBody.CalculateMaxHp(l) - primalBody.CalculateMaxHp(l - 1)), false, false);
            AnalyticsUtils.LevelUpEvent(l.ToString());
        });
        if (first)
        {
            first = false;
        }
    }

    public override void Show(bool state, object data)
    {
        // Removes the OK listener left over from an earlier showing before the coroutine adds a
        // new one.
        connectionCollector.DisconnectAll();
        base.Show(state, data);
    }

    public override void Fill(Tuple<int, int> data)
    {
        Localization.Localize(levelTitleText, "levelUp.header", LocalizationDataType.ui);
        gameController.menuProducer.Execute(new CoroProcess(Corroutine(data.Item1, data.Item2), null));
        gemsRewardText.text = GameData.bd.levelUpReward.ToString();
    }

    private IEnumerator Corroutine(int level, int hpDiff)
    {
        SoundManager.PlaySoundUI("LevelUP");
        var skipped = false;
        levelText.text = string.Format("{0} {1}", Localization.GetLocale("levelUp.level", LocalizationDataType.ui), level);
        diffHpText.text = string.Format("+ {0}", hpDiff);
        // Shows the old max HP first; the new value is written after the HP animation.
        fullHpText.text = (primalBody.maxHp.value - hpDiff).ToString();
        // Waits up to 4 seconds. The first click ends the wait early and marks it skipped.
        yield return new BattleWaitSkippable(4d, clickStream.FirstOnly(), () =>
        {
            skipped = true;
        });
        
        SoundManager.PlaySoundUI("LevelupHpGain");
        animator.SetTrigger("hp");
        yield return new BattleWaitSkippable(1.5d, clickStream.FirstOnly(), () =>
        {
            skipped = true;
        });
        fullHpText.text = primalBody.maxHp.value.ToString();
        // Fires the animator's end trigger only if either wait was cut short.
        if (skipped)
        {
            animator.SetTrigger("end");
        }
        connectionCollector.add = ZergEngineTools.ClickStream(ok, "TapButton")
        .Listen(() =>
        {
            Hide();
            // Gems are paid once per level. With lastLevelWithGem at 5, closing a level 5 popup
            // again only hides it.
            if (primalBody.lastLevelWithGem >= level)
            {
                return;
            }
            var message = new LevelUpWithGemMessage();
            message.Send();
            var rewardGems = new RewardGems() {isRolled = true, count = GameData.instance.battleDesign.levelUpReward};
            rewardGems.Apply(primalBody, 0);
            AnalyticsUtils.Crystals(level.ToString(), CrystalActionType.get, rewardGems.count, "reward", "levelup", string.Empty, ComeType.income);
            primalBody.lastLevelWithGem = level;
        });


    }
}
