/*
 * Grants the chest reward on levels that implement ISpecialVictory, at most once per stored chest.
 * It generates a chest, creates gem and consumable rewards, stores the chest on the level source,
 * then plays the Reward action for it.
 */
using System.Collections;

namespace Actions
{
    public class DeathReward : BattleAction
    {
        public ILevelState level;

        public DeathReward(ILevelState level)
        {
            this.level = level;
        }

        public override IEnumerator ApplyCoro(InstanceController ic)
        {
            if (!(level is ISpecialVictory))
            {
                yield break;
            }

            // A chest already stored on the source stops a second grant.
            if (ic.levelSteps.source.chest != null)
            {
                yield break;
            }

            ChestStored chest = level.GenerateChestStored();
            ic.CreateRewardsGem();
            ic.CreateRewardsConsumables();
            ic.levelSteps.source.chest = chest;

            // Gems and consumables are created even when no chest is generated; only the Reward
            // playback is skipped.
            if (chest == null)
            {
                yield break;
            }

            yield return new CoroProcess(new Reward(null, ic.levelSteps.source.chest, false).ApplyCoro(ic), null);
        }
    }
}
