/*
 * Builds the random map screen: when shown, it creates one marker view for each activated level
 * slot, parents it under the region with the matching collor, and rebuilds every time the map
 * controller's update stream or the reactive body reports a change. Markers tracks each created
 * view so that Clear can disconnect and destroy them before each refill. Starting a marker runs a
 * coroutine that, when a server is used, waits for a connection and a CheckStateResponse, looks
 * the slot up again in the current list, then launches the level and listens for its result. A won
 * random level can leave oldSlot set, which the next Fill draws as a temporary marker at its saved
 * position.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
public class RandomMapView : MenuScreen, IChestListReference {
    public List<RandomRegion> regions;
    /// <summary>
    /// Set in Awake, and CreateOldSlot reaches CreateMarker and regions through it rather than
    /// through this.
    /// </summary>
    public static RandomMapView Instance;
    
    /// <summary>
    /// Every view from CreateMarker is added here. Clear and RemoveMarker are the only places that
    /// take views out.
    /// </summary>
    public readonly List<LevelSlotView> Markers = new List<LevelSlotView>();
    /// <summary>
    /// Holds the slot of a won random level until CreateOldSlot draws it once and sets it back to
    /// null.
    /// </summary>
    RandomLevelSlot oldSlot;

    public MenuScreen chestList { get; set; }

    public override void Awake()
    {
        base.Awake();
        Instance = this;
    }

    public override void Show(bool state, string id = "")
    {
        base.Show(state, id);
        if(!state)
            return;
        Fill();
        // Both subscriptions call Fill, so a map update or a change on the reactive body rebuilds
        // all markers from scratch.
        collector.add = primalBody.randomMapController.update.Listen(Fill);
        collector.add = GameController.instance.reactiveBody.OnChanged(Fill);
    }

    void Fill()
    {
        Clear();
        // Slots are ordered by isNew, and false sorts before true, so new slots are created after
        // the existing ones.
        foreach (var marker in primalBody.randomMapController.levelSlots.Where(val=>val.isActivate.value).OrderBy(val=>val.isNew.value))
        {
            var view = CreateMarker(marker);
            view.Fill(marker);

            var ev = marker as EventSlot;
            // A new event slot that remembers an old position goes back to that exact local
            // position in its old region. Clearing oldPosition makes the next Fill place it
            // through the region as usual.
            if (ev != null && marker.isNew.value && ev.oldPosition != null)
            {
                var parent = regions.FirstOrDefault(val => val.collor == ev.oldPosition.Item1);
                view.transform.SetParent(parent.transform,true);
                view.transform.localScale = Vector3.one;
                view.transform.localPosition = new Vector3(ev.oldPosition.Item2.x, ev.oldPosition.Item2.y);
                ev.oldPosition = null;
            }
            else
            {
                // Other markers let the region pick their spot through SetRegion.
                var parent = regions.FirstOrDefault(val => val.collor == view.SlotData.collor);
                parent.SetRegion(view);
            }
        }
        CreateOldSlot();
    }

    private void CreateOldSlot()
    {
        // Both a stored slot and the randomExploreTutorial flag are needed, otherwise nothing is
        // drawn.
        if(oldSlot == null || !primalBody.tutorialCustomTrigger.randomExploreTutorial.value)
            return;
        var view = Instance.CreateMarker(oldSlot);
        var parent = Instance.regions.FirstOrDefault(val => val.collor == oldSlot.collor);
        view.Fill(oldSlot);
        view.transform.SetParent(parent.transform,true);
        view.transform.localPosition = new Vector3(oldSlot.position.value.x,oldSlot.position.value.y);
        view.transform.localScale = Vector3.one;
        // Marks the view as temp, unlike the markers built from the slot list.
        view.temp = true;
        oldSlot = null;
    }

    public LevelSlotView CreateMarker(LevelSlot slot)
    {
        GameObject go = null;
        switch (slot.Type)
        {
            case LocationType.Dungeon:
                go = Instantiate(Resources.Load("Prefabs/UI/Map/DungeonLevelView")) as GameObject;
                break;
            case LocationType.RandomLevel:
                go = Instantiate(Resources.Load("Prefabs/UI/Map/RandomLevelView")) as GameObject;
                break;
            case LocationType.ChampionArena:
                go = Instantiate(Resources.Load("Prefabs/UI/Map/ChampionArenaView")) as GameObject;
                break;
            case LocationType.RandomDeck:
                go = Instantiate(Resources.Load("Prefabs/UI/Map/RandomDeckLevelView")) as GameObject;
                break;
            default:
                // A slot of any other type throws, which stops the Fill that called this.
                throw new ArgumentException("LocationType not exist");
        }
        var view = go.GetComponent<LevelSlotView>();
        Markers.Add(view);
        return view;
    }

    IEnumerator StartMarkerCoro(LevelSlot marker)
    {
        
        var mc = ServerController.instance;
        if (mc.useServer)
        {
            bool isChecked = false;
            IDisposable dis = null;
            // Stays true while the client waits for the server to confirm, and is reset once it
            // has.
            ServerController.instance.needShowLostConnection.value = true;
            while (true)
            {
                // Each retry disposes the one-shot listener from the previous attempt before
                // sending again.
                if(dis != null)
                    dis.Dispose();
                while (!mc.connected.value)
                    yield return null;

                new global::CheckState { state = gameController.primalBody.GetStatusString() , send = Application.isEditor }.Send();
                dis = ServerController.instance.receavedMessages.Where(message => message is CheckStateResponse).FirstOnly().Listen((resp) =>
                {
                    isChecked = true;
                });

                // If the connection drops before a response arrives, the outer loop waits for a
                // reconnect and sends the check again.
                while (ServerController.Connected.value && !isChecked)
                    yield return null;
                if(isChecked)
                    break;
            }
            ServerController.instance.needShowLostConnection.value = false;
            // The marker is found again by numericId, then by id. If neither matches, the
            // coroutine ends without starting a level.
            var slot = GameController.instance.primalBody.randomMapController.levelSlots.FirstOrDefault(vals => vals.GetDesc().numericId == marker.GetDesc().numericId);
            if (slot == null) 
            { 
                marker = GameController.instance.primalBody.randomMapController.levelSlots.FirstOrDefault(vals => vals.id == marker.id);
                if(marker == null)
                    yield break;
            }
            else
            {
                marker = slot;
            }
        }
        gameController.GoInstance(marker);
        // Only one level-finished listener is kept, across all markers.
        if(MainMenu.levelFinishedDispose != null) 
            MainMenu.levelFinishedDispose.Dispose();
        MainMenu.levelFinishedDispose = ic.levelFinished.Listen((result) =>
        {
            primalBody.randomMapController.battleResult.Send(result);
            // Every result is forwarded, but the listener is disposed only on a victory, so a
            // defeat leaves it listening.
            if (result.victory) 
            {
                MainMenu.levelFinishedDispose.Dispose();
                MainMenu.levelFinishedDispose = null;
                if(result.level.source.locationType == LocationType.RandomLevel && primalBody.tutorialCustomTrigger.endPetBattleTutorial.value)
                    oldSlot = ic.level as RandomLevelSlot;
            }
        }); 
    }

    public void StartMarker(LevelSlot marker)
    {
        
        GameController.instance.deprecatedProducer.Execute(StartMarkerCoro(marker), null);
    }

    public LevelSlotView GetMarker(LevelSlot data)
    {
        // Casting to object compares references, so an overloaded == on the view's data is
        // bypassed.
        return Markers.FirstOrDefault(val => (object)val.SlotData == (object)data);
    }

    void Clear()
    {
        foreach (var marker in Markers)
        {
            marker.collector.DisconnectAll();
            Destroy(marker.gameObject);
        }
        // Regions are reset after the views are destroyed, which frees their positions for the
        // next Fill.
        regions.ForEach(val=>val.Reset());
        Markers.Clear();
    }

    public void RemoveMarker(LevelSlotView view)
    {
        Markers.Remove(view);
        var parent = regions.FirstOrDefault(val => val.collor == view.SlotData.collor);
        // Looks for the region position equal to the slot's position and marks it false, so it can
        // be used again.
        var pos = parent.positions.FirstOrDefault(val => object.Equals(val.Key, view.SlotData.position.value));
        parent.positions[pos.Key] = false;
        Destroy(view.gameObject);
    }
}
