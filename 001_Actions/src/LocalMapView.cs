/*
 * Shows one campaign chapter's map as a menu screen and starts a level when one of its markers is
 * launched. Show picks a chapter, fills the MapView, and binds marker clicks and the previous/next
 * chapter buttons through the collector; Clear disconnects those bindings and the map's own.
 * StartMarker runs StartMarkerCoro on the game controller's producer. When the server is in use,
 * the coroutine first waits for a CheckStateResponse and looks the marker up again by numeric id.
 * It then syncs the marker's bonus flag, launches the level and listens for the battle result.
 * Instance holds the last awakened screen.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class LocalMapView : MenuScreen, IChestListReference
{
	public Button nextChapterButton;
	public Button prevChapterButton;
	public Text nextChapterText;
	public Text prevChapterText;
	public Text currentChapterText;
	
	private string currentChapterID;
	public static LocalMapView Instance;

	public MapView mapView;

    public IProcessExecution mainLoopProc;
    
    private int currentIslandID = -1;
	
	/// <summary>
	/// A scale of (0,0,1) makes the chapter buttons invisible; Show applies it to both before the
	/// bindings decide which one to show.
	/// </summary>
	private Vector3 transformZeroScale = new Vector3(0,0,1);

	public override void Awake()
	{
		base.Awake();
		Instance = this;
	}

	#region IChestListReference implementations
	public MenuScreen chestList { get; set; }
	#endregion

	public ICell<bool> completeCampaign
	{
		// Campaign completion is read from the completed cell of the last chapter.
		get { return primalBody.chapters.Last().completed; }
	}

	private IEnumerator StartMarkerCoro(MarkerState marker)
	{
		ServerController serverController = ServerController.instance;
		if (serverController.useServer)
		{
            bool isChecked = false;
            IDisposable responseListener = null;
            ServerController.instance.needShowLostConnection.value = true;
			// CheckState is sent again on every pass, which happens whenever the connection drops
			// before a response arrives; the previous listener is disposed first so a stale one
			// cannot set isChecked.
			while (!isChecked)
			{
				if (responseListener != null)
					responseListener.Dispose();

				while (!serverController.connected.value)
					yield return null;

				new CheckState {
					state = gameController.primalBody.GetStatusString(),
					send = Application.isEditor
				}.Send();
				responseListener = StreamAPI.FirstOnly(
					StreamQuery.Where(
						serverController.receavedMessages,
						(message) => (message is CheckStateResponse)
					)
				).Listen((NetMessage resp) => {
					isChecked = true;
				});
				// Exits either on a response or on a disconnect; after a disconnect the outer loop
				// waits for reconnection and resends.
				while (ServerController.Connected.value == true && !isChecked) //waiting for CheckStateResponse
					yield return null;
			}
            ServerController.instance.needShowLostConnection.value = false;
            // First throws if no marker in any chapter has the same numeric id.
            marker = GameController.instance.primalBody.chapters
                .SelectMany((state) => 
                    state.markers.Select(
                        (markerState) => markerState
                    )
                ).First(
                    (state) => state.GetDesc().numericId == marker.GetDesc().numericId
                );
        }
		// The bonus is activated only while its time is still in the future; the index sent is
		// looked up in the first chapter's marker list.
		if(marker.bonusActivated.value == false && marker.bonusDateTime.value > primalBody.GetNow())
		{
			marker.bonusActivated.value = true;
			
			new ActivateCampaignMarkerBonus {
				markerIndex = primalBody.chapters[0].markers.IndexOf(marker),
				activated = marker.bonusActivated.value
			}.Send();
		}
		
		// An expired bonus that is still active is reported as deactivated, while the local
		// bonusActivated value stays unchanged.
		if(marker.bonusActivated.value == true && marker.bonusDateTime.value < primalBody.GetNow())
		{
			new ActivateCampaignMarkerBonus {
				markerIndex = primalBody.chapters[0].markers.IndexOf(marker),
				activated = false
			}.Send();
		}

		gameController.GoInstance(marker);
		// Only one level-finished listener is kept at a time, so the previous one is disposed
		// before the new one is registered.
		if (MainMenu.levelFinishedDispose != null)
			MainMenu.levelFinishedDispose.Dispose();
		// On a first victory, if the chapter still has a marker at Unlock progress, both it and
		// this marker get unlocked set to false. The listener removes itself only after a victory,
		// so defeats keep it alive, and attemptCount and GenerateLevel run on every result.
		MainMenu.levelFinishedDispose = ic.levelFinished.Listen((BattleResult result) => {
			if (result.victory)
            {
                marker.progress.value = MarkerProgress.Complete;
                marker.victoryCount.value += 1;

                var lastNotComplete = primalBody.GetChapter(marker.carrier.id).markers
                    .FirstOrDefault(m => m.progress.value == MarkerProgress.Unlock);
                if (lastNotComplete != null && marker.victoryCount.value == 1)
                {
                    lastNotComplete.unlocked.value = false;
                    marker.unlocked.value = false;
                }

                MainMenu.levelFinishedDispose.Dispose();
                MainMenu.levelFinishedDispose = null;
            }
			marker.attemptCount++;
			marker.GenerateLevel();
		});

	}
	
	public void StartMarker(MarkerState marker)
	{
		gameController.deprecatedProducer.Execute(StartMarkerCoro(marker));
	}
	
	/// <summary>
	/// Show calls this before rebinding, so moving between chapters does not stack listeners.
	/// </summary>
	public void Clear()
	{
        if (mainLoopProc != null)
        {
            mainLoopProc.Stop();
            mainLoopProc = null;
        }

        //Map
        mapView.collector.DisconnectAll();

        //LocalMapView
        this.collector.DisconnectAll();
	}

    public IEnumerator HighlightMarker(string id, float delay = 0)
    {
        // Nothing is highlighted if the map has no marker with this id.
        var marker = mapView.FindMarker(id);
        if (marker != null)
        {
            yield return ic.view.GetWait(delay);
			MainMenu.inst.restrictor.Highlight(true, marker.GetComponent<RectTransform>());
        }
    }

	public override void Show(bool state, string id = "")
	{
		prevChapterButton.transform.localScale = transformZeroScale;
		nextChapterButton.transform.localScale = transformZeroScale;
		// The chapter id is taken from the argument, then the last selected chapter, then the
		// current chapter; for example, Show(true) with both empty uses
		// chapters[currentChapter].id.
		id = !string.IsNullOrEmpty(id) ? id : MainMenu.inst.lastSelectedChapter.value;
		var chapterId = (!string.IsNullOrEmpty(id)) ? id : primalBody.chapters[primalBody.currentChapter.value].id;
		// The selected chapter is stored even when the screen is being hidden.
		MainMenu.inst.lastSelectedChapter.value = chapterId;
		gameObject.SetActive(state);
		if (state)
		{
			Clear();
			
			var localMapState = primalBody.GetChapter(chapterId);
			// An unknown id falls back to the first chapter, but the title is still localized from
			// chapterId.
			if(localMapState == null)
				localMapState = primalBody.chapters.First();
			
			if(localMapState.isNew.value)
				localMapState.isNew.value = false;


			Localization.Localize(currentChapterText, "campaign_name." + chapterId, LocalizationDataType.nodes);

			int currentIndex = primalBody.chapters.IndexOf(localMapState);
			mapView.Fill(localMapState);
			
			collector
				.Add(mapView
					.markerClick
					.Listen((marker) =>
			        {
						// A lost chest is claimed only when there is a free slot, and a slot
						// result of -1 aborts the claim; otherwise a preview popup is shown.
						if (marker.hasLostChest && primalBody.chestController.HasFreeSlot())
						{
							var chestState = marker.lostChest.Value;
							
							var x = primalBody.chestController.PushLostChest(marker);
							if (x == -1)
								return;
							
							GameController.instance.PushCommand(new GiveChest(chestState, x));
							
							var localMarker = mapView.FindMarker(marker.id);
							if (localMarker)
								localMarker.Reload();
						}
						else
						PopupController.Show<ILevelState>(PopupType.PreviewLevel, marker);
                    })
				);
			
			collector
				.Add(primalBody.level.Bind((lvl) =>
			    {
					// The next button appears only when the following chapter exists and is
					// unlocked, and this is re-evaluated on every level change; for example,
					// currentIndex 2 of 4 chapters checks chapter 3.
					var index = currentIndex + 1;
					bool isWhithChapterAvailable = primalBody.chapters.Count > index &&
							primalBody.IsChapterUnlocked(index);

					ReactiveUI.SetActiveSafe(nextChapterButton, isWhithChapterAvailable);
					if (isWhithChapterAvailable)
					{
						var nextChapter = primalBody.chapters[index].id;
						Localization.Localize(nextChapterText, "campaign_name." + nextChapter, LocalizationDataType.nodes);
						collector.Add(nextChapterButton.ClickStream("TapButton").Listen(() =>  this.Show(true, nextChapter)));
					}
				}));
			
			collector
				.Add(primalBody.currentChapter.Bind((chapter) =>
			    {
					// The previous button appears for any chapter after the first.
					var index = currentIndex - 1;
					bool isBackChapterAvailable = index > -1;

					ReactiveUI.SetActiveSafe(prevChapterButton, isBackChapterAvailable);
					if (isBackChapterAvailable)
					{
						var prevChapter = primalBody.chapters[index].id;
						Localization.Localize(prevChapterText, "campaign_name." + prevChapter, LocalizationDataType.nodes);
						collector.Add(prevChapterButton.ClickStream("TapButton").Listen(() => this.Show(true, prevChapter)));
					}
				}));

		}
	}


}
