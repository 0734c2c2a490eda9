/*
 * Init finds the current tournament's good and bad modifiers by id in GameData and writes each
 * one's text to its field. Nothing here calls Init, so a caller must call it.
 */
using UnityEngine;
using System.Linq;
using UnityEngine.UI;

public class Modificatorhandler : InstanceBehaviour
{
    public Text GoodDescription;
    public Text BadDescription;
    public Image GoodIcon;
    public Image BadIcon;
        
    void Start()
    {
    }

    public void Init()
    {
        // Each label reads "name. description". For example, the name Haste and the description
        // Faster attacks give "Haste. Faster attacks".
        var goodMod = GameData.instance.tournamentMods.FirstOrDefault(effect => effect.id == primalBody.tournament.GoodModifId);
        this.GoodDescription.text = goodMod.name + ". " + goodMod.description;

        var badMod = GameData.instance.tournamentMods.FirstOrDefault(effect => effect.id == primalBody.tournament.BadModifId);
        this.BadDescription.text = badMod.name + ". " + badMod.description;
    }

	void Update ()
    {		
	}
}
