/*
 * Restores passive effects on every living enemy after spawn by adding a clone of each of the
 * enemy's passive abilities to its active passives. Unless quick, it adds a half-second lead-in, a
 * 0.1 s pause for each enemy with passives, and an attack animation for enemies with a passive
 * view.
 */
using System.Collections;
using System.Linq;

namespace Actions
{
	public class EndUnitSpawn : BattleAction
    {
        public EndUnitSpawn(bool quick)
        {
            _quick = quick;
        }

        private bool _quick;
        
        public override bool tickBlocking { get { return true;}}
        public override bool timeBlocking { get { return true;}}
        public override bool sequential { get { return true;}}
        
        public override IEnumerator ApplyCoro(InstanceController ic)
        {
            if (!_quick) yield return new BattleWait(0.5d);

            foreach (var enemy in ic.enemies.aliveEnemies)
            {
                var passives = enemy.mi.passiveAbilities;
                // Enemies without passives skip the pause and the log entry as well.
                if (passives.Count == 0) continue;

                if (passives.Any(val => val.IsHasPassiveView) && !_quick)
                    ic.view.GetEnemyNode(enemy.position.value).enemyView.Attack();

                if (!_quick) yield return new BattleWait(0.1f);
                ic.root.logger.Log("restore effects", false);

                foreach (var passive in passives)
                {
                    enemy.passives.Add(passive.Clone());
                }
            }
        }
    }
}
