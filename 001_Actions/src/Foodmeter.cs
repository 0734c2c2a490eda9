/*
 * Binds an integer collection to a grid that spawns a FoodPiece prefab for each item, then runs a
 * scripted sequence that adds five items, removes the last two after a wait, and after another
 * wait adds four more.
 */
using System.Linq;
using UnityEngine;
using System.Collections.Generic;

public class Foodmeter : InstanceBehaviour
{
    public AbstractGrid view;
    public InorganicCollection<int> count = new InorganicCollection<int>();


    public System.Collections.IEnumerator test()
    {
        count.Add(0);
        count.Add(1);
        count.Add(2);
        count.Add(3);
        count.Add(4);
        yield return ic.view.GetWait(3);
        count.Remove(count.Last());
        count.Remove(count.Last());
        yield return ic.view.GetWait(2);
        count.Add(0);
        count.Add(0);
        count.Add(0);
        count.Add(0);
    }

    public void Awake()
    {
	    // The link is made before the sequence starts, so the grid is already bound when the first
	    // items are added.
	    view.Link(count, "Prefabs/UI/Map/FoodPiece", (val, obj) => {});
        gameController.deprecatedProducer.Execute(test());
    }
}
