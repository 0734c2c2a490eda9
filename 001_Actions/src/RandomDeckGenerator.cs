/*
 * Draws pairs of cards using colour weights that persist across calls until ResetWeights sets them
 * back to 1. Each drawn card scales its colour's weight by RandomDeckColorMult, or zeroes it when
 * removeColor is set, so repeated colours become less likely.
 */
using UniRx;

using System.Collections.Generic;
using System.Linq;

	public class RandomDeckGenerator<T> where T : CardContainerBase {
		private readonly Dictionary<CollorType, float> _colorWeight = new Dictionary<CollorType, float> {
			{CollorType.Blue, 1},
			{CollorType.Red, 1},
			{CollorType.Green, 1},
			{CollorType.Purple, 1}
		};

		public Tuple<T, T> GetPairCard(List<T> cards, InstanceController ic, bool removeColor = false, List<T> special = null)
		{
			CollorType firstColor = _colorWeight.Where(val => cards.Any(c =>c.color == val.Key))
				.WeightedRandomElement(pair => pair.Value, ic.random).Key;
			T firstCard = null;
			
			// When special is given, the first card comes from that list and firstColor goes
			// unused.
			if (special == null)
			{
				firstCard = cards.Where(card => card.color == firstColor).RandomElement(ic.random);
			}
			else
			{
				firstCard = special.RandomElement(ic.random);
			}
			
			// With a multiplier of 0.5, drawing red twice across draws leaves red's weight at
			// 0.25.
			_colorWeight[firstCard.color] *= removeColor? 0:ic.root.gameData.battleDesign.RandomDeckColorMult;
			CollorType color = _colorWeight.Where(val => cards.Any(c =>c.color == val.Key && !ReferenceEquals(c,firstCard)))
				.WeightedRandomElement(pair => pair.Value, ic.random).Key;
			// Only colours with a card left other than firstCard can be drawn.
			T cardSecond = cards.Where(card => card.color == color && !ReferenceEquals(card,firstCard))
				.RandomElement(ic.random);
			_colorWeight[cardSecond.color] *= removeColor? 0:ic.root.gameData.battleDesign.RandomDeckColorMult;
			return new Tuple<T, T>(firstCard, cardSecond);
		}

		public void ResetWeights()
		{
			foreach (var key in _colorWeight.Keys.ToList())
			{
				_colorWeight[key] = 1f;
			}
		}
	}
