/*
 * Fills a monster detail panel for one unit with its name, level, role color, health text and fill
 * bar, and a grid of its active abilities and player-visible passives. Show adds its subscriptions
 * and an undo action to the shared collector. The next Show or Hide disconnects them, so the
 * unit's paused effects, moved effect node and frozen animation are handed back in one place. Hide
 * also resets the unit view's render layer and clears the cutscene status bar, so Show and Hide
 * are meant to run in pairs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using TKGameCore;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.Rendering;
using Debug = UnityEngine.Debug;
using JetBrains.Annotations;
using UniRx;
using Object = UnityEngine.Object;


public class MonsterInfo : InstanceBehaviour{
     /// <summary>
     /// Shared by Show and Hide: holds every sprite load, listener and undo action from the last
     /// Show, and both methods start by disconnecting it.
     /// </summary>
     ConnectionCollector collector = new ConnectionCollector();
    public AbstractGrid abils;
    public Image icon;
    public Image fill;
    public Text desc;
    public Text name;
    public Text level;
    public Text role;
    public Text hp;
    public Button monsterInfoOk;
    public GameObject content;
    public RectTransform abilitiesNode;
    public RectTransform title;
    public RectTransform effectsNode;
    public AbstractGrid effects;
    UnitView currentUnitView;
    Unit currentUnit;
    EnemyStatusBar currentStatus;

    public GameObject introEffect;
    public Transform introSplashBg;
    public Animator   introAnimator;
    public TextMesh newMosnterText;
    public TextMesh previewName;

    public BattleCardView cardPreview;

    /// <summary>
    /// Names up to this length keep the intro splash at its normal width, and longer names stretch
    /// it in SetIntroPreviewName.
    /// </summary>
    const int MaxPreviewNameCharacters = 9;
    bool front;

    /// <summary>
    /// These three lists are indexed by the layout offset from Show: slot 0 in front mode,
    /// otherwise the unit's position, so each needs an entry for every position that can be shown.
    /// </summary>
    public List<RectTransform> abilityNodes = new List<RectTransform>();
    public List<RectTransform> statusNodes = new List<RectTransform>();
    public List<RectTransform> titleNodes = new List<RectTransform>();

    /// <summary>
    /// A null unit only registers and hides the OK button. A non-null discoverAbility, even an
    /// empty one, switches on preview mode, which leaves the unit view's layer and effect node in
    /// place. Ids in that list are shown as hidden cards unless isNew is set.
    /// </summary>
    public void Show(Unit e, bool forceToFront = true, List<string> discoverAbility = null, bool isNew = true) {
        // Drops listeners and the undo action from the previous Show so they don't stay attached
        // when the panel is reused for another unit.
        collector.DisconnectAll();

        var levelName = Localization.GetLocale("inventory.card_level", LocalizationDataType.ui);
        var castString = Localization.GetLocale("monsterInfo.castTime", LocalizationDataType.ui);
        var abilActiveString = Localization.GetLocale("monsterInfo.ability_active", LocalizationDataType.ui);
        var abilPassiveString = Localization.GetLocale("monsterInfo.ability_passive", LocalizationDataType.ui);
        var sec = Localization.GetLocale("time.seconds", LocalizationDataType.ui);

        monsterInfoOk.GetComponent<TutorialTarget>().Register();
        monsterInfoOk.gameObject.SetActive(false);

        var isPreview = discoverAbility != null;

        if (e != null) {

            monsterInfoOk.gameObject.SetActive(false);

            // For example, a unit at position 2 shown with forceToFront false places the three
            // sections at abilityNodes[2], statusNodes[2] and titleNodes[2].
            var offset = forceToFront ? 0 : e.position.value;

            active.value = true;
            content.SetActive(true);
            collector.add = icon.SetSprite("monster_icons", e.mi.icon, icon.sprite);
            desc.text = e.mi.description;
            currentUnit = e;

            var level = e.mi.level;

            front = forceToFront;
            // Level 3 gives the level label, then "3", then the name; a level of 0 or below shows
            // only the name.
            name.text = (level > 0 ? levelName + " " + level + " " : string.Empty) + e.mi.name;
            desc.text = e.mi.description;
            role.text = Utils.GetLocalizedRole(e);
            role.color = GetColorByRole(e.mi.role);

            hp.text = Utils.GetNumberRepresentation(e.hp.value)
                + "/" + Utils.GetNumberRepresentation(e.maxHp.value);
            collector.add = fill.SetSprite(TagEnum.battle_ui, GetSpritePathByRole(e.mi.role), fill.sprite);
            fill.fillAmount = e.hp.value / e.maxHp.value;
            // Maps each power to true if it is a passive: actives are added as false and only
            // passives visible to the player as true. Add throws if the same power appears twice.
            var abilities = new Dictionary<IEnemyPower, bool>();
            e.abilities.ForEach(val => abilities.Add(val, false));
            e.passives
                .Where(val => val.visibleToPlayer.value)
                .ForEach(val => abilities.Add(val, true));

            abilitiesNode.anchoredPosition = abilityNodes[offset].anchoredPosition;
            effectsNode.anchoredPosition = statusNodes[offset].anchoredPosition;
            title.anchoredPosition = titleNodes[offset].anchoredPosition;

            currentUnitView = ic.view.GetEnemyNode(e);
            if (!isPreview) {
                // Outside preview, the unit view moves to layer 16 while the panel is open, and
                // Hide puts it back on 26 or 11 depending on position.
                currentUnitView.viewNode.SetLayerRecursively(16);
            }
            var animators = currentUnitView.effectNode.GetComponentsInChildren<Animator>();
            var particles = currentUnitView.effectNode.GetComponentsInChildren<ParticleSystem>();
            // Stops the effect node's animators and particles while the panel is open, and the
            // undo action below starts them again.
            SetPauseAnimatorsParticles(true, animators, particles);
            
            // The position is saved before the node is moved far along x, so the undo action can
            // put it back exactly.
            var oldPosition = currentUnitView.effectNode.transform.position;
            if (!isPreview) {
                currentUnitView.effectNode.transform.position = Vector3.right * 10000;
            }
            
            var freeze = false;
            var frames = 0f;
            var animator = currentUnitView.enemyView.GetAnimator();
            var animHash = animator.GetCurrentAnimatorStateInfo(0).fullPathHash;
            // A frozen unit has its freeze visual lifted. The state hash and normalized time are
            // recorded so the undo action can refreeze it and resume the same animation at the
            // same point.
            if (e.HasEffect<Freeze>()) {
                freeze = true;
                currentUnitView.SetFreeze(false, true);
                frames = animator.GetCurrentAnimatorStateInfo(0).normalizedTime;
            }

            // Added to the collector so the restore runs as part of the next DisconnectAll,
            // whether that comes from another Show or from Hide.
            collector.add = new DisposableAction(() => {
                currentUnitView.effectNode.transform.position = oldPosition;
                SetPauseAnimatorsParticles(false, animators, particles);
                if (freeze) {
                    currentUnitView.SetFreeze(true, true);
                    animator.Play(animHash, 0, frames);
                }
            });

            currentStatus = ic.hud.enemyHpCutscene;
            currentStatus.ShowMonster(e, true, forceToFront ? 0 : -1);
            
            if (e.HasEffect<InkEffect>()) {
                visuals.ApplyEffectToEnemyChargeBar("OctoVillain_effect", 0, e, true, 0f);
            }
            // Link creates one MonsterAbilityDesc per dictionary entry and fills it through this
            // callback.
            abils.Link(abilities, "Prefabs/UI/MonsterAbilityDesc", (pair, o) => {
                var view = o as MonsterAbilityDesc;

                view.desc.supportRichText = true;

                var power = pair.Key;
                var convert = discoverAbility != null && discoverAbility.Contains(power.id);

                // Glow marks the ability being cast or one being discovered, but never on a new
                // monster; cards without glow are reset to idle.
                var highlight = (power == e.castingAbility.value || convert) && !isNew;
                view.glow.SetActive(highlight);
                if (!highlight) {
                    view.anim.SetTrigger("idle");
                }

                view.hiddenBack.SetActiveSafe(convert && !isNew);
                
                // A discovered ability on a known monster starts as an unknown card. It is
                // revealed by a long tap, or by a tap while a forced press is pending; the
                // revealed flag makes reveal act only once.
                if (convert && !isNew) {
                    collector.add = view.icon.SetSprite(TagEnum.enemy_abilities, "unknown", view.icon.sprite);
                    view.anim.SetTrigger("hidden");
                    Action reveal = () => {
                        if (!power.revealed) {
                            view.anim.SetTrigger("reveal");
                            SoundManager.PlaySoundUI("RevealAbility");
                            collector.add = view.icon.SetSprite(TagEnum.enemy_abilities, power.icon, view.icon.sprite);
                            view.desc.text = power.filledDescription;
                            power.revealed = true;
                        }
                    };
                    collector.add = view.gameObject.GetOrAddComponent<LongTapCatcher>().Listen(reveal);
                    
                    collector.add = view.click.ClickStream("TapButton").Listen(() => {
                        if (MainMenu.forcePressCurrent.value != null) {
                            reveal();
                        }
                    });
                    
                    view.unknownTitle.text = Localization.GetLocale("monsterInfo.unknown_title", LocalizationDataType.ui) + "\n"
                                             + Localization.GetLocale("monsterInfo.unknown_desc", LocalizationDataType.ui);
                    // Reset after the handlers are wired, so each Show starts the card hidden
                    // again even if it was revealed before.
                    power.revealed = false;
                } else {
                    collector.add = view.icon.SetSprite(TagEnum.enemy_abilities, power.icon, view.icon.sprite);
                    view.desc.text = power.filledDescription;
                }

                // Cleared first because only active abilities fill in a cast time below.
                view.castTime.text = string.Empty;
                view.tutorialId = "enemy_ability_" + power.id;
                view.Register();

                // A true value means passive; the casts expect passives to be EnemyEffect and
                // actives to be EnemyAbility.
                if (pair.Value) {
                    var env = pair.Key as EnemyEffect;
                    view.name.text = env.name;
                    view.type.text = abilPassiveString;
                } else {
                    var eam = pair.Key as EnemyAbility;
                    view.name.text = eam.name;
                    // Cast time is divided by the unit's charge multiplier and rounded to one
                    // decimal: castTime 6 with a multiplier of 2 shows 3.
                    view.castTime.text = string.Format("{0} {1} {2}", castString, Math.Round(eam.castTime / e.chargeMultiplier.value, 1), sec);
                    view.type.text = abilActiveString;
                }
            });

            effectsNode.gameObject.SetActive(false);
            // Sets the tutorial flag and disposes its stream; the same happens for PlantEvolve
            // only when the monster has an Evolve active ability.
            primalBody.tutorialCustomTrigger.tutorials["MonsterDetailsExplain"] = true;
            primalBody.tutorialCustomTrigger.tutorialStreams["MonsterDetailsExplain"].Dispose();
            if (e.mi.activeAbilities.FirstOrDefault(val => val is EnemyAbilities.Evolve) != null) {
                primalBody.tutorialCustomTrigger.tutorials["PlantEvolve"] = true;
                primalBody.tutorialCustomTrigger.tutorialStreams["PlantEvolve"].Dispose();
            }
        }
    }

    /// <summary>
    /// True sets animator speed to 0 and pauses particles; false sets speed to 1 and plays them, so
    /// any other speed set before pausing is not kept.
    /// </summary>
    private void SetPauseAnimatorsParticles(bool b, Animator[] animators, ParticleSystem[] particles) {
        animators.ForEach(val => val.speed = b ? 0 : 1);
        
        foreach (var ps in particles) {
            if (b) {
                ps.Pause();
            } else {
                ps.Play();
            }
        }
    }

    /// <summary>
    /// Damage and Champion share red, Mix and Support use two slightly different greens, and any
    /// other role falls to the default color.
    /// </summary>
    public static Color GetColorByRole(Role role)
    {
        switch (role)
        {
            case Role.Damage:
            case Role.Champion:
                return new Color32(247, 46, 24, 255);
            case Role.Mix:
                return new Color(0,0.8f, 0.37f);
            case Role.Support:
                return new Color32(0, 234, 106, 255);
            case Role.Tank:
                return new Color32(83, 222, 251, 255);

            default:
                return new Color(0.9f, 0.36f, 0.98f);
        }
    }

    /// <summary>
    /// Only Damage and Tank have their own bar sprites; Champion and every other role get the
    /// support bar.
    /// </summary>
    public static string GetSpritePathByRole(Role role)
    {
        switch (role)
        {
            case Role.Damage: return "HP_dd_bar";
            case Role.Mix: return "HP_support_bar";
            case Role.Support: return "HP_support_bar";
            case Role.Tank: return "HP_tank_bar";

            default:
                return "HP_support_bar";
        }
    }
    /// <summary>
    /// Disconnecting runs the restore from Show. currentUnit must still be set here because its
    /// position chooses layer 26 for position 0, or 11 otherwise.
    /// </summary>
    public void Hide()
    {
        content.SetActive(false);
        monsterInfoOk.GetComponent<TutorialTarget>().Unregister();
        active.value = false;
        collector.DisconnectAll();

        if (currentUnitView != null) {
            currentUnitView.viewNode.SetLayerRecursively(currentUnit.position.value == 0 ? 26 : 11);
            currentUnitView = null;
        }

        if (currentStatus != null) {
            currentStatus.Clear();
            currentStatus = null;
        }
    }
    
    /// <summary>
    /// Set to true by Show when a unit is given and to false by Hide.
    /// </summary>
    public Cell<bool> active = new Cell<bool>();

    /// <summary>
    /// A 12-character name with the limit of 9 scales the splash x to 12/9, about 1.33; 9
    /// characters or fewer keep a scale of 1, and y and z stay unchanged.
    /// </summary>
    public void SetIntroPreviewName(string pName) {
        previewName.text = pName;
        introSplashBg.localScale = new Vector3(pName.Length>MaxPreviewNameCharacters?(float)pName.Length/MaxPreviewNameCharacters:1, introSplashBg.localScale.y, introSplashBg.localScale.z);
    }
}
