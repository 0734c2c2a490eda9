/*
 * Tracks passive cards (pets) across battles and between them. Spread binds every PassiveContainer
 * already in the body's available cards, and any added later, to status checks. ActivatePassives
 * fills activePassives with copies of the build's free pets for a battle. GoToBattle, ActivateRest
 * and Reset move a pet through its Battle, Rest and Free states.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UniRx;
using UnityEngine;

[Serializable]
public class PassiveController :
    Organism<InstanceController, InstanceController>
{
    public BioCollection<Passive> activePassives = new BioCollection<Passive>();

    public override void Spread()
    {
        base.Spread();
        var body = root.root;
        var exist = body.availableCards.OfType<PassiveContainer>();
        foreach (var card in exist)
        {
            BindPetStatus(card, body);
        }
        // Cards added later are bound the same way, so every PassiveContainer gets its status
        // checks.
        collect = body.availableCards.ObserveAdd().Where(val => val.Value is PassiveContainer).Listen(val =>
        {
            var pet = val.Value as PassiveContainer;
            BindPetStatus(pet, body);
        });
    }

    void BindPetStatus(PassiveContainer aPet, PrimalBody body) {
        var pet = aPet;
        // A pet marked as in battle that no random level slot refers to is returned to Free.
        if (pet.battleState.value == PetBattleState.Battle && 
            body.randomMapController.levelSlots.OfType<RandomLevelSlot>().All(val=>val.petId.value != pet.id))
        {
            Reset(pet.id);
        }
        collect = body.nowWithoutBattleTime.Listen(val =>
        {
            // Each time the non-battle clock ticks, a resting pet whose rest has ended asks the
            // server to sync its status.
            if (pet.battleState.value == PetBattleState.Rest && body.GetNow() > pet.restEnd.value)
            {
                GameController.instance.Sync(new SyncPetStatus() { petId = pet.id });
            }
        });
    }
    public void ActivatePassives (Build value)
    {
        activePassives.Clear ();
        // Only non-empty passive slots whose pet is Free are used, and each is copied through
        // CloneImplementation, so the battle works on copies.
        var enabled = value.currBuild (CardType.Passives).Where (val2 => val2.value != null).Select (val => val.value as PassiveContainer).Where (val => val.battleState.value == PetBattleState.Free).ToList ();
        var copies = enabled.Select (PrimalBody.CloneImplementation<Passive>);
        activePassives.AddRange (copies);
    }

    public void GoToBattle(string id, DateTime battleEnd)
    {
        var item = root.root.availablePassives.FirstOrDefault(val => val.id == id) as PassiveContainer;
        if (item.battleState.value == PetBattleState.Battle || item.battleState.value == PetBattleState.Rest)
        {
            Logger.Say("Error, have not free pet");
        }
        else
        {
            item.battleState.value = PetBattleState.Battle;
            // Rest lasts the design's friendAdventureRest minutes after the battle ends: a battle
            // ending at 12:00 with a rest of 30 gives a restEnd of 12:30.
            item.restEnd.value = battleEnd + TimeSpan.FromMinutes(root.root.gameData.battleDesign.friendAdventureRest);
        }
    }

    public void ActivateRest(string id)
    {
        var item = root.root.availablePassives.FirstOrDefault(val => val.id == id) as PassiveContainer;
        item.battleState.value = PetBattleState.Rest;
    }

    public void Reset (string id)
    {
        var item = root.root.availablePassives.FirstOrDefault(val => val.id == id) as PassiveContainer;
        if (item == null)
        {
            Logger.Say("Pet not exist!");
            return;
        }
        // Setting restEnd to now marks any rest as already over.
        item.restEnd.value = root.root.GetNow();
        item.battleState.value = PetBattleState.Free;
    }

    public string[] GetPetIds()
    {
        return activePassives.Select(val => val.id).ToArray();
    }
}
