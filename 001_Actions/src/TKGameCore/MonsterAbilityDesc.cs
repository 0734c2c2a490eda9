/*
 * Ability description card that can be a tutorial target; Awake adds a LongTapCatcher if there
 * isn't one and forwards its long taps to longTapStream.
 */
using TKGameCore;

namespace TKGameCore
{
    using DG.Tweening;
    using UnityEngine;
    using UnityEngine.UI;

    public class MonsterAbilityDesc : TutorialTarget
    {
        public Image bg;
        public Image icon;
        public Text desc;
        public Text name;
        public Text castTime;
        public Text type;
        public Text unknownTitle;
        public Animator anim;
        public GameObject glow;
        public GameObject hiddenBack;

        void Awake()
        {
            gameObject.GetOrAddComponent<LongTapCatcher>().Listen(() => { longTapStream.Send(); });
        }
    }
}
