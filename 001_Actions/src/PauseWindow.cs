/*
 * A static pause menu backed by one instance that Initialize sets, so Initialize must run before
 * Show or Hide. Show rebinds the buttons on each call. Back and close resume, settings opens the
 * settings popup, and quit exits the battle. result reports true on resume and false on quit.
 */
using UnityEngine;
using UnityEngine.UI;
using UniRx;

public class PauseWindow : InstanceBehaviour, IInitializer {
    public static PauseWindow inst;

    public Text headerText;
    public Text backText;
    public Text settingsText;
    public Text quitText;
    public Button backToBattle;
    public Button settings;
    public Button quitBattle;
    public Button close;

    ConnectionCollector collector = new ConnectionCollector();
    public Stream<bool> result = new Stream<bool>();

    public void Awake() {
        Localization.Localize(backText, "battle.menu.back");
        Localization.Localize(settingsText, "settings.header");
        Localization.Localize(quitText, "battle.menu.quit");
        Localization.Localize(headerText, "pause.header");
    }

    public static void Show() {
        inst.SetActiveSafe(true);
        inst.collector.DisconnectAll();

        inst.collector.add = inst.backToBattle.BindClick(() => Hide());
        inst.collector.add = inst.close.BindClick(() => Hide());
        inst.collector.add = inst.quitBattle.BindClick(QuitBattle);
        inst.collector.add = inst.settings.BindClick(() => PopupController.Show(PopupType.Settings, string.Empty));
    }

    static void QuitBattle() {
        // Only event levels ask for confirmation before quitting, and cancelling does nothing.
        var event_ = inst.ic.level as EventSlot;
        if (event_ == null) {
            Quit();
        } else {
            var data = new ConfirmData(Localization.GetLocale("confirm"), Localization.GetLocale("battle.menu.quit.confirm"), Quit, () => { });
            PopupController.Show(PopupType.Confirm, data);
        }
    }

    public static void Hide(bool result = true) {
        inst.SetActiveSafe(false);
        inst.result.Send(result);
    }

    public void Initialize() {
        inst = this;
    }

    /// <summary>
    /// Sends false directly and then again through Hide(false), so result listeners get two false
    /// values on quitting.
    /// </summary>
    static void Quit() {
        inst.ic.PushCommand(new Actions.BattleForceExit());
        inst.result.Send(false);
        Hide(false);
    }
}
