/*
 * Sends a potion from the caster to up to targetNum other enemies, each chosen at random and at
 * most once, and gives each an effect from effects that it lacks. Per target, a view slides from
 * the caster's x to the target's x over 0.66, and the effect is cloned from GameData and pushed
 * only after that wait.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using UnityEngine;

namespace EnemyAbilities
{
    [Serializable]
    public class EvilPotion : EnemyAbility
    {
        [AbilityAttrib(0)]
        public List<string> effects;

        [AbilityAttrib(1)]
        public int targetNum = 1;

        /// <summary>
        /// Local x per slot index: slot 0 → 0, slot 1 → 6, slot 2 → -6.
        /// </summary>
        private readonly int[] coordinate = {0, 6, -6};

        public override IEnumerator Activate(Unit e, InstanceController ic)
        {
            // Seeding the exclusion list with the caster keeps it from targeting itself; the loop
            // stops early once no other enemy is left.
            var notTheese = new List<Unit>() {e};
            for (var i = 0; i < targetNum; i++)
            {
                var target = ic.enemies.RandomButNotTheese(notTheese);
                if (target == null)
                {
                    yield break;
                }

                notTheese.Add(target);
                var possibleEffects =
                    effects.Where(val => target.effects.All(ef => ef.id != val));

                var effName = possibleEffects.RandomElement(root.random);

                var view = root.view.ApplyEffectToSquadView("Santa_bad_potion", 1.9f);
                Transform transformView = null;
                if (view != null)
                {
                    transformView = view.GetComponentInChildren<Transform>();
                    transformView.localPosition = new Vector3(coordinate[carrier.position.value], 0, 0);
                }

                yield return new BattleWait(0.05f);

                if (view != null)
                {
                    transformView.DOLocalMoveX(coordinate[target.position.value], 0.66f);
                }

                yield return new BattleWait(0.66f);

                // effName is null when nothing could be picked; the flight still plays but no
                // effect is pushed.
                if (effName != null)
                {
                    var effect =
                        GameData.instance.enemyEffects.FirstOrDefault(val => val.id == effName);

                    target.PushEffect(effect.Clone());
                }
            }
        }
    }
}
