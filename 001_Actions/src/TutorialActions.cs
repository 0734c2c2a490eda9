/*
 * Menu actions, each wrapping one UI step as a MenuAction subclass: switching screens, showing
 * popups, playing animator triggers or cutscenes, granting chests, and entering a level. Each step
 * runs through either Apply or an ApplyCoro coroutine that receives the GameController. priority,
 * parallel, exclusive and waitForMenu are flags that the shown actions only set. Many steps wait
 * on PopupController.inst.current reaching or leaving a popup type, or on MainMenu's current
 * category, so they proceed only in a suitable menu state. Several steps block touches while they
 * run and release them at the end.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using UnityEngine;
using UniRx;
using DG.Tweening;


/// <summary>
/// Both Apply and ApplyCoro do nothing by default, so a subclass overrides whichever one it needs.
/// </summary>
public abstract class MenuAction
{
    public int priority;

    /// <summary>
    /// JsonIgnore keeps these computed flags out of serialized actions, while the public priority
    /// field is still serialized.
    /// </summary>
    [JsonIgnore]
    public virtual bool parallel => false;

    [JsonIgnore]
    public virtual bool exclusive => true;

    /// <summary>
    /// The setter discards its value, so assigning it has no effect; only an override changes what
    /// it returns.
    /// </summary>
    public virtual bool waitForMenu { get => false; set { } }

    public virtual void Apply(GameController gc) { }

    public virtual IEnumerator ApplyCoro(GameController gc)
    {
        yield break;
    }
}


public class ShowLevelUp : MenuAction
{
    private readonly int lvl;
    private readonly int diff;

    public ShowLevelUp(int lvl, int diff)
    {
        this.lvl = lvl;
        this.diff = diff;
        // Priority here is -1, while parallel and popup-wait actions use 1 and the rest keep the
        // default 0.
        priority = -1;
    }

    public override IEnumerator ApplyCoro(GameController gc)
    {
        // Holds off while a chest reward or retry popup is open, then shows level-up and waits
        // until that popup is gone.
        yield return new WaitWhile(() => PopupController.inst.current.value == PopupType.ChestReward || PopupController.inst.current.value == PopupType.Retry);
        PopupController.Show(PopupType.LevelUp, UniRx.Tuple.Create(lvl, diff), true);
        yield return new WaitWhile(() => PopupController.inst.current.value == PopupType.LevelUp);
    }
}

public class SwitchMenu : MenuAction
{
    public MenuCategory target;
    private bool silent;
    public string subCategory = string.Empty;

    private bool fadeIn = true;
    private bool fadeOut = true;
    public SwitchMenu(MenuCategory _target, bool _fadeIn = true, bool _fadeOut = true, string _subCategory = "", bool _silent = false)
    {
        target = _target;
        fadeIn = _fadeIn;
        fadeOut = _fadeOut;
        subCategory = _subCategory;
        silent = _silent;
    }

    /// <summary>
    /// Builds the action from a menu state: its category becomes the target and its id becomes the
    /// subcategory.
    /// </summary>
    public SwitchMenu(MenuState state, bool _fadeIn, bool _fadeOut, bool _silent=false)
    {
        target = state.category;
        fadeIn = _fadeIn;
        fadeOut = _fadeOut;
        subCategory = state.id;
        silent = _silent;
    }

    public override IEnumerator ApplyCoro(GameController gc)
    {
        PopupController.CloseAll();
        Logger.Say("Switch screen to " + target, true);
        // Closes all popups first, loads the target screen with the silent flag, then waits 0.2s
        // before logging that it opened.
        MainMenu.LoadScreen(target, silent, string.Empty, null, 0f, true);
        yield return new BattleWait(0.2f);
        Logger.Say("Opened " + target, true);
    }
}

public class OpenShop : MenuAction
{
    private ShopSection shopSection;
    private float delay;
    public OpenShop(ShopSection section, float switchSectionDelay = 0.5f)
    {
        shopSection = section;
        delay = switchSectionDelay;
    }

    public override IEnumerator ApplyCoro(GameController gc)
    {
        MainMenu.LoadScreen(MenuCategory.Shop);
        yield return new BattleWait(delay);
        // After the delay, switches sections only if the current screen is a ShopController,
        // passing the section's integer value.
        if (MainMenu.currentScreen is ShopController shopController)
            shopController.SwtichToggle((int) shopSection);
    }
}

public class FadeToGame : MenuAction
{
    private UIVisibilityState uiState;
    public FadeToGame(UIVisibilityState _uiState)
    {
        uiState = _uiState;
    }

    public override IEnumerator ApplyCoro(GameController gc)
    {
        // Dims the menu, waits 0.3s, then lifts the dim while the scene visuals fade in over 0.5s.
        // The HUD's shown, default and current UI state are all set to the same value.
        MainMenu.inst.dimState.value = new DimState(1, 0.01f);
        yield return new BattleWait(0.3f);
        MainMenu.inst.dimState.value = new DimState(0, 0.5f);
        gc.instanceScene.visuals.FadeIn(0.5f);
        gc.instanceScene.hud.ShowUI(uiState);
        gc.instanceScene.hud.defaultUIState = uiState;
        gc.instanceScene.hud.currentUIState = uiState;
    }
}

/// <summary>
/// Runs a callback once the game is idle: no popup is open, the required menu category is current
/// (if one is set), and no cutscene is running. After that it waits the delay.
/// </summary>
public class DoThenGameBecameIdle : MenuAction
{
    public System.Action act;
    public MenuCategory requiredMenuCateory;
    /// <summary>
    /// The 0.5 initializer is always overwritten by the constructor, whose default delay is 0.
    /// </summary>
    public float delay = 0.5f;

    public DoThenGameBecameIdle(System.Action _act, MenuCategory _requiredMenuCategory = MenuCategory.None, float _delay = 0)
    {
        act = _act;
        delay = _delay;
        requiredMenuCateory = _requiredMenuCategory;
        priority = 1;
    }

    public override bool parallel => true;

    public override IEnumerator ApplyCoro(GameController gc)
    {
        // The category test uses bitwise AND, so a combined requirement passes while any of its
        // flags is current, and None skips the test. The wait also holds while a cutscene is
        // running.
        yield return new WaitWhile(()=> !(PopupController.inst.current.value == PopupType.None && (requiredMenuCateory == MenuCategory.None || (MainMenu.getCurrentState.value.category & requiredMenuCateory) != 0)) || gc.doingCutscene);
        yield return new BattleWait(delay);
        act();
    }
}

public class PlayAnimatorTriggerMenu : MenuAction
{
    Animator anim;
    string trigger;
    float preDelay;
    float postDelay;
    
    public Action onCompleted;
    public Action onStarted;
    private readonly MenuCategory requiredMenuCateory;

    public PlayAnimatorTriggerMenu(Animator _anim, string _trigger, MenuCategory _requiredMenuCategory = MenuCategory.None,
                                    float _preDelay = 0, float _postDelay = 0,
                                    Action _onStarted = null, Action _onCompleted = null)
    {
        anim = _anim;
        trigger = _trigger;
        preDelay = _preDelay;
        postDelay = _postDelay;
        onCompleted = _onCompleted;
        onStarted = _onStarted;
        requiredMenuCateory = _requiredMenuCategory;
        priority = 1;
    }

    public override bool parallel => true;

    /// <summary>
    /// A null animator is only logged: the waits and both callbacks still run, and only the trigger
    /// is skipped.
    /// </summary>
    public override IEnumerator ApplyCoro(GameController gc)
    {
        if (anim == null)
        {
            Logger.Say("PlayAnimatorTriggerMenu - ApplyCoro: animator is null :(");
        }
        Logger.Say("entering " + trigger + ", "  + (anim != null? anim.gameObject.name : String.Empty) + ", requires " + requiredMenuCateory + ", current is " + MainMenu.getCurrentState.value.category +
                   ", " + ((MainMenu.getCurrentState.value.category & requiredMenuCateory) != 0));
        // Waits while a chest reward, retry or level-up popup is open, or while a required
        // category is set and not current.
        yield return new WaitWhile(() =>PopupController.inst.current.value == PopupType.ChestReward || PopupController.inst.current.value == PopupType.Retry || PopupController.inst.current.value == PopupType.LevelUp || (requiredMenuCateory != MenuCategory.None && (MainMenu.getCurrentState.value.category & requiredMenuCateory) == 0));
        Logger.Say("started " + trigger);
        if (onStarted != null)
            onStarted();
        // Delays at or below float.Epsilon are skipped, so a delay of 0 costs no wait.
        if (preDelay > float.Epsilon)
            yield return new BattleWait(preDelay);
        
        if (anim != null)
        {
            anim.SetTrigger(trigger);
        }
        
        if (postDelay > float.Epsilon)
            yield return new BattleWait(postDelay);
        
        if (onCompleted != null)
            onCompleted();
    }
}

public class GiveChest : MenuAction
{
    private ChestStored chestStored;
    private int slot;

    public GiveChest(ChestStored _Chest, int _slot)
    {
        chestStored = _Chest;
        slot = _slot;
        priority = -1;
    }

    public override IEnumerator ApplyCoro(GameController gc)
    {
        // Touches stay blocked while the new chest is shown and for one second afterwards.
        MainMenu.RestrictAnyTouch(true);
        yield return new UIProcess(ChestsList.inst.ShowNewChest(chestStored, slot), gc, null);
        yield return new BattleWait(1f);
        MainMenu.RestrictAnyTouch(false);
    }
}

public class ShowChestReward : MenuAction
{
    private ChestStored chestStored;
    private ChestUI chestView;

    public ShowChestReward(ChestStored _chestStored, ChestUI _chestView)
    {
        chestStored = _chestStored;
        chestView = _chestView;
    }

    public override IEnumerator ApplyCoro(GameController gc)
    {
        // Plays the chest view's "taken" trigger with a 0.1s post-delay, and only then opens the
        // reward popup.
        yield return new PlayAnimatorTriggerMenu(chestView.animator, "taken", _postDelay:0.1f);
        PopupController.Show(PopupType.ChestReward, chestStored, true);
    }
}

public class ShowPopup<T> : MenuAction where T : class
{
    public PopupType type;
    public T data;
    public ShowPopup(PopupType _type, T _data)
    {
        data = _data;
        type = _type;
    }

    /// <summary>
    /// Shows the popup immediately and does not wait; compare ShowPopupAndWait, which holds until
    /// no popup is open.
    /// </summary>
    public override void Apply(GameController gc)
    {
        base.Apply(gc);
        PopupController.Show(type, data, true);
    }
    
}

public class ShowPopupAndWait<T> : MenuAction where T : class
{
    public PopupType type;
    public T data;
    public ShowPopupAndWait(PopupType _type, T _data = null)
    {
        data = _data;
        type = _type;
        priority = 1;
    }

    public override IEnumerator ApplyCoro(GameController gc)
    {
        PopupController.Show(type, data, true);
        // Waits until no popup at all is open, so a popup opened from this one also extends the
        // wait.
        yield return new WaitWhile(() => PopupController.inst.current.value != PopupType.None);
    }
}

public class FadeToMenu : MenuAction
{
    private readonly MenuCategory menuCategory;

    public FadeToMenu(MenuCategory menuCategory)
    {
        this.menuCategory = menuCategory;
    }

    public override IEnumerator ApplyCoro(GameController gc)
    {
        // Loads the screen, then sets the dim state and enables the dim node before waiting 0.2s.
        MainMenu.LoadScreen(menuCategory);
        MainMenu.inst.dimState.value = new DimState(0, 0.2f);
        MainMenu.inst.dimNode.SetActiveSafe(true);
        yield return new BattleWait(0.2f);
    }
}

public class EnterLevel : MenuAction
{
    private ILevelState level;
    private OnceStream<BattleResult> stream;

    public EnterLevel(ILevelState _level, OnceStream<BattleResult> _stream = null)
    {
        level = _level;
        stream = _stream;
    }

    /// <summary>
    /// Leaves the menu, waits for the loader's scene, starts loading the level and waits for
    /// levelLoaded. Next it shows the scene and, one frame later, starts the fight. After a 0.5s
    /// dim fade it hides the menu UI and marks the game as in battle.
    /// </summary>
    public override IEnumerator ApplyCoro(GameController gc)
    {
        var serv = ServerController.instance;
        MainMenu.SwitchTo(new MenuState(MenuCategory.None));
        if (serv.useServer)
        {
            // With a server, waits one frame, then suspends reconnects and flags battle time
            // before loading continues.
            yield return 0;
            gc.suspendReconnect.value = true;
            gc.battleTime.value = true;
        }
        while (!gc.loader.loadedScene)
            yield return null;
        var levelInfo = level.GetInfo();
        gc.StartCoroutine(gc.LoadLevelCoro(levelInfo));
        // Triggers are cleared after the load coroutine starts but before the levelLoaded event is
        // awaited.
        gc.primalBody.triggers.Clear();
        yield return new WaitForStreamEvent(gc.levelLoaded);
        gc.instanceScene.Show(true);
        yield return null;
        gc.primalBody.instanceController.Fight(level);
        gc.loader.dim.DOFade(1f, 0.3f);
        yield return new BattleWait(.5f);
        gc.mainHud.ShowUI(false);
        MainMenu.inst.dimNode.SetActiveSafe(false);
        MainMenu.inst.isActiveNodeDim = false;
        gc.inBattle.value = true;
        gc.ui.SetActive(false);
        if (stream != null)
            StreamAPI.Once(gc.primalBody.instanceController.levelFinished).Listen(stream.Send);
    }
}

public class PlayCutscene : MenuAction
{
    public string cutsceneId;
    public bool conditional;
    public bool closePopup = true;
    public OnceEmptyStream completed = new OnceEmptyStream();
    public PlayCutscene(string cutscene, bool conditionl = false, bool _closePopup = true)
    {
        cutsceneId = cutscene;
        conditional = conditionl;
        closePopup = _closePopup;
    }

    public override bool waitForMenu => true;

    public override IEnumerator ApplyCoro(GameController gc)
    {
        // Touches stay blocked until the cutscene ends. The disableTutorial early exit unblocks them
        // and sends completed.
        MainMenu.RestrictAnyTouch(true);
        if (closePopup)
            PopupController.CloseAll();
        // Waits until no PlayAnimatorTriggerMenu is among the currently executing actions, so the
        // cutscene does not overlap those animations.
        yield return new WaitWhile(()=> gc.currentlyExecuting.Any(c => c is PlayAnimatorTriggerMenu));
        if(gc.primalBody.tutorialCustomTrigger.disableTutorial)
        {
            completed.Send();
            MainMenu.RestrictAnyTouch(false);
            yield break;
        }
        // Conditional cutscenes also wait until every popup is closed.
        if (conditional)
            yield return new WaitWhile(() => PopupController.inst.current.value != PopupType.None);
        yield return new UIProcess(DialogueController.inst.Play(cutsceneId), gc);
        completed.Send();
        MainMenu.RestrictAnyTouch(false);
    }
}
