/*
 * Pre-fight popup for a map marker. It fades in over 0.3 seconds whenever it is enabled, and fills
 * the chest icon, title and monster icon from the marker's info. The close and start buttons both
 * fade it out over 0.3 seconds and hide it; start then starts the marker on the local map.
 */
using DG.Tweening;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class PreviewBossNode : PopupWindow<MarkerState>
{
    public Button startButton;
    public Button close;
    public Image chestIcon;
    public Text title;
    public PreFightMonsterView mainMonster;

    public override void OnEnable()
    {
        CanvasGroup cg = UnityUtils.GetOrAddComponent<CanvasGroup>(gameObject);
        cg.alpha = 0f;
        cg.DOFade(1, 0.3f);
    }

    public override void Show(bool state, MarkerState data)
    {
        base.Show(state, data);
        // Subscriptions from an earlier Show are dropped first, so repeated calls don't stack
        // listeners; hiding ends here.
        connectionCollector.DisconnectAll();

        if (!state)
            return;

        // First throws if no chest has the marker's chest id.
        Chest chest = GameData.instance.chests.First(c => c.id == data.info.chest.id);
        connectionCollector.add = chestIcon.SetSprite(TagEnum.chest_ui, chest.icon + "_SideMenu");
        title.text = data.info.name;
        connectionCollector.add = mainMonster.icon.SetSprite(TagEnum.monster_icons, data.info.Icon);
        
        // With no deck selected, the first deck in build is used.
        if (primalBody.selectedDeck.value == null)
        {
            primalBody.selectedDeck.value = primalBody.build[0];
        }

        connectionCollector.add = close.ClickStream().Listen(() => {
            // Relies on the CanvasGroup that OnEnable gets or adds.
            GetComponent<CanvasGroup>().DOFade(0, 0.3f).OnComplete(Hide);
        });

        // Each Show call gets its own flag, so a second click during the fade can't start the
        // marker twice.
        bool started = false;
        connectionCollector.add = startButton.ClickStream().Listen(()=> {
            if (started)
                return;
            started = true;
            GetComponent<CanvasGroup>().DOFade(0, 0.3f).OnComplete(()=> {
                Hide();
                LocalMapView.Instance.StartMarker(data);
            });
        });
    }
}
