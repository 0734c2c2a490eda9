/*
 * Window that shows the ability cards of the selected deck and lets the player switch decks with
 * the build buttons. Awake creates one card view per ability slot and sets build[0] as the default
 * deck. It then re-binds every card to the abilities of whichever deck becomes selected. OnEnable
 * fades the window in.
 */
using UnityEngine;
using System.Linq;
using System;
using DG.Tweening;
using UnityEngine.UI;

public class MonstersGrid : Window
{
    public CardView[] cards;
    public ToggleButton[] buildButtons;

    public AbstractGrid monstersNode;
    public AbstractGrid starsNode;
    public AbstractGrid grid;

    public int[] cardCount = new int[] {6, 2};
    ConnectionCollector collector = new ConnectionCollector();

    void Awake()
    {
        // The array length comes from build[0], and the loop below indexes each selected deck's
        // ability list up to that length. So every deck must have at least that many ability
        // entries.
        this.cards = new CardView[this.primalBody.build[0].currBuild(CardType.Ability).Count()];
        this.grid.Link(Enumerable.Range(0, this.primalBody.build[0].currBuild(CardType.Ability).Count()), "Prefabs/UI/PreviewIcons/FriendCardLigh", (i, o) => {
            this.cards[i] = (CardView) o;
        });

        if(this.primalBody.selectedDeck.value == null)
            this.primalBody.selectedDeck.value = this.primalBody.build[0];

        this.primalBody.selectedDeck.WhateverBind(( build, connections ) =>
        {
            for(var i = 0; i < this.cards.Length; i++)
            {
                var card = this.cards[i];
                build.currBuild(CardType.Ability)[i].Bind(state =>
                {
                    // Slots are assigned only by the Link callback, so a slot that was never
                    // filled is skipped.
                    if(card != null)
                    {
                        if(state != null)
                            card.Fill(state as CardContainerBase);
                        // The button is disabled even when the state is null, so the cards only
                        // display and do not respond to taps.
                        card.button.enabled = false;
                    }
                }).AddTo(connections);
            }
        });

        for(var i = 0; i < this.buildButtons.Length; i++)
        {
            // Copies the loop counter so each lambda keeps its own button index instead of the
            // value the shared loop variable ends with.
            var index = i;
            this.collector.add = this.primalBody.selectedDeck.Bind(val => {
                bool flag = val == this.primalBody.build[index];
                this.buildButtons[index].isSelected.value = flag;
                // The selected deck's button is squashed to 0.96 of its height, and every other
                // button stays at full scale.
                this.buildButtons[index].GetComponent<RectTransform>().localScale = new Vector3(1f, !flag ? 1f : 0.96f, 1f);
            });

            this.buildButtons[index].button.ClickStream("TapButton").Listen(() => {
                this.primalBody.selectedDeck.value = this.primalBody.build[index];
            });   
        }
    }

    private void OnEnable()
    {
        // Starts from alpha 0 on every enable and fades to fully visible over 0.3 seconds with
        // DOTween.
        var bgColor = this.gameObject.GetOrAddComponent<CanvasGroup>();
        bgColor.alpha = 0f;
        bgColor.DOFade(1f, 0.3f);
    }

    void OnDestroy()
    {
        collector.DisconnectAll();
    }
}
