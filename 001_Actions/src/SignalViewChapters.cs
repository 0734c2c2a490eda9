/*
 * Badge variant that points to a newly opened chapter. From the chapters' completed flags it
 * derives newChapterOpen: the index after the last completed chapter, or 0 when that index runs
 * past the list. A second binding on player level, that index and the main menu state then decides
 * visibility from the chapter's unlock state and its tutorial flag.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class SignalViewChapters : SignalView
{
    public bool isNotViewOnCampaign;

	public override void Setup()
	{
		GameController.instance.reactiveBody.WhateverBind((body, conns) =>
		{
			connections.DisconnectAll();
            connections = new ConnectionCollector();
            Cell<int> newChapterOpen = new Cell<int>();
	    	
            connections.Add(body.chapters.ToCellOfCollection(val => val.completed).Bind(val =>
	        {
                // With 5 chapters, of which the first 2 are completed, this gives 2 and the badge
                // targets chapter 2. With all 5 completed it gives 5, which is not below 5, so the
                // value becomes 0.
                var lastTrueIndex = primalBody.chapters.IndexOf(primalBody.chapters.LastOrDefault(valNew => valNew.completed.value))+1;
                var chapterCount = primalBody.chapters.Count > lastTrueIndex;
                if (chapterCount)
                {
                    newChapterOpen.value = lastTrueIndex;
                }
                else
                {
                    newChapterOpen.value = 0;
                }
	        }));
            
            connections.Add(CellReactiveApi.Merge(CellReactiveApi.Merge(primalBody.level, newChapterOpen, (lvl, index) => new {lvl, index}), MainMenu.getCurrentState, (tuples, state1) => new {tuples, state1}).Bind(
                newtuples =>
                {
	            
                    if (newChapterOpen.value == 0)
                    {
                        view.SetActiveSafe(false);
                        return;
                    }

                    var index = newtuples.tuples.index;
                    if(primalBody.IsChapterUnlocked(index) && !primalBody.tutorialCustomTrigger.animChapterTutorial[index].value)
                    {
                        // isNotViewOnCampaign hides the badge while the Campaign menu is current.
                        if (isNotViewOnCampaign)
                        {
                            view.SetActiveSafe(newtuples.state1.category != MenuCategory.Campaign);
                            return;
                        }

                        if (!isNotViewOnCampaign)
                        {
                            view.SetActiveSafe(true);
                            return;
                        }
                    }
                    else
                    {
                        view.SetActiveSafe(view.IsActive());
                    }
                }));

            var tutorial = primalBody.tutorialCustomTrigger.animChapterTutorial.Where(val => !val.value).ToList();
	       

            // Flags already true at setup are skipped; each one that turns true later hides the
            // badge.
            foreach (var valCell in tutorial)
	        {
	            connections.Add(valCell.Bind(value =>
	            {
	                if (value)
	                {
	                    view.SetActiveSafe(false);
	                }

	            }));
	        }
		});
	}
}
