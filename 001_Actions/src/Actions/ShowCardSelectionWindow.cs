/*
 * Runs the random-deck draft with the battle paused. Over ten rounds it offers two cards: pet
 * pairs on rounds listed in RandomDeckFriends and ability pairs otherwise. Each pick is recorded
 * in the replay and placed in a fresh Build. Afterwards it hands the abilities to the ability
 * controller, replaces the active passives with the chosen pets, loads the effects the picks use
 * and drops the rest, waits for the start button, unpauses, and queues PetIntroShow when pets were
 * chosen.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UniRx;

namespace Actions
{
	public class ShowCardSelectionWindow : BattleAction
    {
        public ShowCardSelectionWindow(LevelReplay remoteReplay, LevelReplay replay)
        {
            _remoteReplay = remoteReplay;
            _replay = replay;
        }

        private readonly LevelReplay _remoteReplay;
        private readonly LevelReplay _replay;
        /// <summary>
        /// The level every offered card is cloned at: player level minus
        /// RandomDeckCardLevelDecrease, so level 12 with a decrease of 2 gives 10.
        /// </summary>
        private int _cardLevel;
        /// <summary>
        /// Ids of the picked cards, cleared at the start of each run and used after every round to
        /// remove picks from all three pools.
        /// </summary>
        private List<string> _takenCard = new List<string>();
        
        public override IEnumerator ApplyCoro(InstanceController ic)
        {
            // The pause lasts until process.Dispose() runs after the start button is clicked.
            var process = ic.paused.AffectUnsafe(true);
            var build = new Build();
            var bd = ic.root.gameData.battleDesign;
            _cardLevel = ic.root.level.value - ic.root.gameData.battleDesign.RandomDeckCardLevelDecrease;
            _takenCard.Clear();
            var window = ic.hud.cardSelectionWindow;
            window.gameObject.SetActive(true);
            ic.hud.cardInfo.Hide();
            ic.hud.ShowUI(false, false);
            var abilityGenerator = new RandomDeckGenerator<AbilityContainer>();
            var petGenerator = new RandomDeckGenerator<PassiveContainer>();
            List<AbilityContainer> cards;
            List<PassiveContainer> pets;
            CardsPrepare(ic, out cards, out pets);

            // Pool of Purge- or Swap-marked abilities, offered in place of the full pool on rounds
            // listed in RandomDeckCardCheck while it is not empty.
            var special = cards.Where(val => (val.implementation.marks.Contains("Purge") ||
                                             val.implementation.marks.Contains("Swap"))).ToList();
            
            for (var i = 0; i < 10; i++)
            {
                CardContainerBase firstCard = null, secondCard = null;
                ICardInfo chosen = null;
                var isPet = false;
                // A round listed in both RandomDeckCardCheck and RandomDeckFriends gets pets,
                // since isSpec is read only on the ability path.
                var isSpec = bd.RandomDeckCardCheck.Contains(i);
                if (bd.RandomDeckFriends.Contains(i))
                {
                    isPet = true;
                    var pair = petGenerator.GetPairCard(pets, ic, true, null);
                    firstCard = ic.root.ClonePassiveContainer(pair.Item1, _cardLevel);
                    secondCard = ic.root.ClonePassiveContainer(pair.Item2, _cardLevel);
                    // Both offered pets start Free, with their rest ending at the current time.
                    ResetPet((PassiveContainer) firstCard, ic);
                    ResetPet((PassiveContainer) secondCard, ic);
                }
                else
                {
                    // Ability weights are reset every ability round, while the pet generator keeps
                    // its weights across rounds.
                    abilityGenerator.ResetWeights();
                    var pair = abilityGenerator.GetPairCard(cards, ic, false,
                        special.Count != 0 && isSpec ? special : null);
                    firstCard = ic.root.CloneAbilityContainer(pair.Item1, _cardLevel);
                    secondCard = ic.root.CloneAbilityContainer(pair.Item2, _cardLevel);
                }
                firstCard.root = ic.root;
                secondCard.root = ic.root;
                
                window.Fill(firstCard, secondCard, !isPet, (ic.level as RandomDeckSlot));
                // The intro cutscene plays only while the root's tutorial flag is unset, so it
                // appears on the first offer of the first such draft, before any pick.
                if (!ic.root.tutorialCustomTrigger.randomDeckTutorialInFight)
                {
                    yield return new CoroProcess(new Cutscene("RandomDeckIntro2", false).ApplyCoro(ic), null);
                    ic.root.tutorialCustomTrigger.randomDeckTutorialInFight = true;
                }
                // Resumes on the first of the window's streams; the pick is then read from
                // lastClicked, not from the stream index.
                yield return new WaitForFirst(window.streams, _ => { });

                chosen = window.lastClicked;
                _replay.randomDeck.Add(chosen.numericId);
                window.SelectCardView(chosen);
                
                build.GetFreeSlot(isPet ? CardType.Passives : CardType.Ability).value = chosen;
                _takenCard.Add(chosen.id);                                 
                
                // Picking the first card on a special round removes every card sharing its mark
                // from the special pool, with Purge checked first, so after a Purge pick only Swap
                // cards stay special.
                if (!isPet && isSpec && (object) chosen == (object) firstCard)
                {
                    var isPurge = ((AbilityContainer) firstCard).implementation.marks.Contains("Purge");
                    special = special.Where(val => !val.implementation.marks.Contains(isPurge ? "Purge" : "Swap"))
                                                .ToList();
                }
                cards = cards.Where(val => !_takenCard.Contains(val.id)).ToList();
                special = special.Where(val => !_takenCard.Contains(val.id)).ToList();
                pets = pets.Where(val => !_takenCard.Contains(val.id)).ToList();
            }
            
            var effectsToLoad = new List<string>();
            // Empty ability slots are filtered out before the provider and the effect list are
            // built.
            var abilities = build.currBuild(CardType.Ability).Where(val => val.value != null)
                                                              .Select(c => c.value as AbilityContainer).ToList();
            var passives = build.currBuild(CardType.Passives).Select(c=> c.value as PassiveContainer).ToList();
            effectsToLoad.AddRange(abilities.SelectMany(c => c.implementation.usedEffects));
            effectsToLoad.AddRange(passives.SelectMany(c => c.implementation.usedEffects));
            
            var provider = new BuildProvider(abilities, ic.player.playerDeckOverrideSize.value);
            ic.abilityController.ProvideBuildAndDraw(build, provider);

            ic.passivesController.activePassives.Clear();
            foreach (var pet in passives)
            {
                ic.passivesController.activePassives.Add(pet.implementation);
            }

            // Effects load in a coroutine started on GameController; the Cell flag lets this
            // action wait until LoadEffects sets it.
            var done = new Cell<bool>();
            GameController.instance.StartCoroutine(LoadEffects(effectsToLoad, done));
            yield return new WaitWhile(() => !done.value);
            
            window.FinishSelection();
            yield return new WaitForStreamEvent(window.startButton.ClickStream("TapButton"));
            process.Dispose();

            var petIds = ic.passivesController.GetPetIds();
            if (petIds.Length > 0)
            {
                ic.PushCommand(new PetIntroShow(petIds), false, false, false);
            }
            yield break;
        }

        /// <summary>
        /// Caches and then loads each effect in order, then removes from EffectController.effects
        /// every key not in the list, comparing without case, so only the draft's effects stay;
        /// done is set last.
        /// </summary>
        private IEnumerator LoadEffects(List<string> effectsToLoad, Cell<bool> done)
        {
            foreach (var eff in effectsToLoad)
            {
                Logger.Say("effect prepare to load: " + eff);
                yield return InstanceLoader.CacheEffect(eff);
                InstanceLoader.LoadEffect(eff);
                Logger.Say("effect load: " + eff);
            }
            EffectController.effects.Where(eff=> !effectsToLoad.Contains(eff.Key, new Utils.CaseInsensitiveComparer())).
                              Select(unused => unused.Key).ToList().ForEach(eff => EffectController.effects.Remove(eff));
            done.value = true;
        }

        /// <summary>
        /// Builds the pools from the available abilities and passives, plus any locked cards whose
        /// ids are in the current chapter's cardsAvailable list.
        /// </summary>
        private void CardsPrepare(InstanceController ic, out List<AbilityContainer> cards, out List<PassiveContainer> pets)
        {
            cards = ic.root.availableAbilities.Select(val => val as AbilityContainer).ToList();
            pets = ic.root.availablePassives.Select(val => val as PassiveContainer).ToList();
            var cardsUnlockedInThisCompany = ic.root.chapters[ic.root.currentChapter.value].info.cardsAvailable;
            var petsToAdd = ic.root.lockedCards.OfType<PassiveContainer>().Where(val =>
                cardsUnlockedInThisCompany.Contains(val.id));
            var cardsToAdd = ic.root.lockedCards.OfType<AbilityContainer>().Where(val =>
                cardsUnlockedInThisCompany.Contains(val.id));            
            cards.AddRange(cardsToAdd);
            pets.AddRange(petsToAdd);
        }

        private static void ResetPet(PassiveContainer pet, InstanceController ic)
        {
            pet.restEnd.value = ic.root.GetNow();
            pet.battleState.value = PetBattleState.Free;
        }
    }
}
