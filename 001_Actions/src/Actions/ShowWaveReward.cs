/*
 * Shows the wave-cleared banner with the wave number, the level's total step count and the chest
 * id, then blocks the battle for two seconds.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Actions
{
    public sealed class ShowWaveReward : BattleAction
    {
        public ShowWaveReward(int wave, string chestId)
        {
            _wave = wave;
            _chestId = chestId;
        }
        
        private readonly int _wave;
        private readonly string _chestId;
        
        public override IEnumerator ApplyCoro(InstanceController ic)
        {
            var desc = Localization.GetLocale("battle.waveCleared", LocalizationDataType.ui);
            // The localized text takes the wave as {0} and the step count as {1}, so wave 2 of a
            // five-step level fills in 2 and 5.
            var stringFormat = string.Format(desc, _wave, ic.level.GetInfo().steps.Count);
            ic.hud.waveInfo.Show(stringFormat, _chestId);
            yield return new BattleWait(2d);
        }

        public override bool tickBlocking { get { return true; } }
        public override bool timeBlocking { get { return true; } }
        public override bool sequential { get { return true; } }
    }
}
