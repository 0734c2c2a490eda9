/*
 * Keeps one static controller that lists popup windows and tracks which popup type is open. Awake
 * collects every PopupWindowBase under the scene root, inactive ones included, and windows can
 * also be registered or removed at runtime. Show finds a window by type, hides the current one
 * when overriding, shows the new one with its data and listens for its close to set current back
 * to None. Initialize passes the body to each listed window.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UniRx;
using UnityEngine;

public class PopupController : MonoBehaviour
{
    public static PopupController inst;

    public GameObject windowsNode;
    public GameObject topmostNode;
    public List<PopupWindowBase> windows = new List<PopupWindowBase>();
    public Cell<PopupType> current = new Cell<PopupType>(PopupType.None);

    public DiamondGiftView diamondGift;

    private PopupWindowBase currentView;

    public PopupWindowBase getCurrentView
    {
        get { return currentView; }
    }

    public void Awake()
    {
        // Static methods read inst, so they rely on this Awake having run.
        inst = this;

        var root = transform;
        // Climbing to the topmost transform lets windows anywhere in the hierarchy be found, not
        // only children of this object.
        while (root.parent != null)
        {
            root = root.parent;
        }

        windows = root.GetComponentsInChildren<PopupWindowBase>(true).ToList();

        current.Bind(val =>
        {
            // Show sets current before storing its new close listener, so this disposes only the
            // previous window's listener.
            connection.Dispose();
            Logger.Say("Current Popup: " + val);
        });
    }

    public static void RegisterWindow(PopupWindowBase window, Boolean changeParent = true)
    {
        // Duplicates are skipped; the window is reparented under windowsNode keeping its world
        // position.
        inst.windows.AddIfNotContains(window);
        if (changeParent)
        {
            window.transform.SetParent(inst.windowsNode.transform, true);
        }
    }

    public static void UnRegisterWindow(PopupWindowBase window, Boolean changeParent = true)
    {
        inst.windows.Remove(window);
    }

    public static T GetWindow<T>() where T : class
    {
        // Returns the first listed window of type T, or null when none matches.
        return inst.windows.FirstOrDefault(val => val is T) as T;
    }

    public static PopupWindow<T> Show<T>(PopupType type, T data, Boolean overrides = true) where T : class
    {
        // An unknown type finds no window and Show returns null.
        var window = inst.windows.FirstOrDefault(val => val.type == type);

        if (window != null)
        {
            // With overrides false the open popup stays visible under the new one.
            if (inst.current.value != PopupType.None
                && overrides)
            {
                inst.currentView.Hide();
            }

            window.Show(true, data);
            inst.current.value = type;
            inst.connection = window.closed.Listen(() =>
            {
                inst.currentView.Hide();
                inst.current.value = PopupType.None;
            });
            inst.currentView = window;

            // During battle every movable window except Resurrection goes under topmostNode;
            // otherwise it goes under windowsNode.
            if (window.transferrableBetweenBattleAndUI)
            {
                if (GameController.instance.inBattle.value == true && type != PopupType.Resurrection)
                {
                    window.gameObject.transform.SetParent(inst.topmostNode.transform);
                }
                else
                {
                    window.gameObject.transform.SetParent(inst.windowsNode.transform);
                }
            }

            // A window whose class is not PopupWindow<T> makes this cast throw.
            return (PopupWindow<T>)window;
        }

        return null;
    }

    public static PopupWindow<UniRx.Unit> Show(PopupType type, Boolean overrides = true)
    {
        return Show<UniRx.Unit>(type, UniRx.Unit.Default, overrides);
    }

    /// <summary>
    /// ChooseAccount windows are left open, and current keeps ChooseAccount when that is the open
    /// type.
    /// </summary>
    public static void CloseAll()
    {
        foreach (var win in inst.windows)
        {
            if (win.type != PopupType.ChooseAccount)
            {
                win.Show(false, null);
            }
        }

        if (inst.current.value != PopupType.ChooseAccount)
        {
            inst.current.value = PopupType.None;
        }
    }

    public void Initialize(PrimalBody primalBody)
    {
        foreach (var window in windows)
        {
            window.Initialize(primalBody);
        }
    }

    protected Stack<PopupType> Stack = new Stack<PopupType>();
    IDisposable connection = Disposable.Empty;
}
