/*
 * Pauses the battle to show a card's details until a tap. It does nothing when there is no live
 * front enemy. Otherwise it blocks attacks, holds the paused cell, fades the HUD, dims the screen
 * and shows the card. After a touch it undoes the dim, the fade and the canvas change, and it
 * releases the attack block and the pause last.
 */
using System.Collections;
using Newtonsoft.Json;

namespace Actions {
 public class ShowCardInfo : BattleAction {
  ICardImplementation ability;

  public ShowCardInfo(ICardImplementation abil) {
   ability = abil;
  }

  [JsonIgnore]
  public override bool timeBlocking {
   get {
    return true;
   }
  }

  public override bool tickBlocking {
   get {
    return true;
   }
  }

  public override bool sequential {
   get {
    return true;
   }
  }

  public override IEnumerator ApplyCoro(InstanceController ic) {
   if (ic.enemies.front == null || ic.enemies.front.isDead) {
    yield break;
   }

   InputController.instance.blockAttacks = true;
   var pause = ic.paused.AffectUnsafe(true);
   ic.hud.ShowUIFade(false);
   // ignoreParentGroups keeps the enemy status canvas out of the HUD's canvas group fade while the
   // card is open.
   ic.hud.enemyStatusesCanvas.ignoreParentGroups = true;
   MainMenu.inst.dimState.value = new DimState(0.5f, 0.5f);
   yield return ic.view.GetWait(0.3f);

   // Any type other than Ability is cast to Consumable; the as-cast yields null if the card is
   // neither.
   if (ability.type == CardType.Ability) {
    ic.hud.cardInfo.Show(ability as BaseAbility);
   } else {
    ic.hud.cardInfo.Show(ability as Consumable);
   }
   yield return ic.view.GetWait(0.5f);
   yield return new WaitForStreamEvent(InputController.instance.touchDown);
   ic.hud.cardInfo.Hide();
   // Undimming takes 0.4 seconds, which the wait below matches before the HUD returns.
   MainMenu.inst.dimState.value = new DimState(0, 0.5f, 0.4f);
   yield return ic.view.GetWait(0.4f);
   ic.hud.enemyStatusesCanvas.ignoreParentGroups = false;
   ic.hud.ShowUIFade(true);

   yield return ic.view.GetWait(0.5f);

   InputController.instance.blockAttacks = false;
   pause.Dispose();
  }
 }
}
