/*
 * Shows a leaderboard held in dictLiderBord, keyed by rank 1 to 20, in four text fields.
 * RewriteLiderBoard reorders the entries by descending Score with a bubble sort over those keys,
 * then calls WriteTable. WriteTable always fills ranks 1 to 3. The fourth field shows the entry
 * whose id is 43 when it sits below rank 3, and rank 4 otherwise. Enabling the screen calls
 * Show(false) on the linked CrystalStats.
 */
using DG.Tweening;
using System.Collections.Generic;
using System.Linq;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

public class CharacterScript : MenuScreen
{
	public Text PositionGridText1;
	public Text PositionGridText2;
	public Text PositionGridText3;
	public Text PositionGridTextOther;
	public GameObject content;
	public CrystalStats cheats;
	public Button showCheats;

	public TournamentLiderBord PlayerStat = new TournamentLiderBord();
	
	/// <summary>
	/// Keys must stay the consecutive ranks 1 to Count, because the sort and WriteTable look
	/// entries up by key.
	/// </summary>
	public Dictionary<int,TournamentLiderBord> dictLiderBord = new Dictionary<int, TournamentLiderBord>(){
		{1,new TournamentLiderBord(){id= 1,Name ="aaa", Score = 99, positin= 1}},
		{2,new TournamentLiderBord(){id= 2,Name ="bbb", Score = 998, positin= 2}},
		{3,new TournamentLiderBord(){id= 3,Name ="ccc", Score = 99, positin= 3}},
		{4,new TournamentLiderBord(){id= 4,Name ="ddd", Score = 98, positin= 4}},
		{5,new TournamentLiderBord(){id= 5,Name ="fff", Score = 97, positin= 5}},
		{6,new TournamentLiderBord(){id= 6,Name ="ggg", Score = 96, positin= 6}},
		{7,new TournamentLiderBord(){id= 7,Name ="hhh", Score = 95, positin= 7}},
		{8,new TournamentLiderBord(){id= 8,Name ="jjj", Score = 94, positin= 8}},
		{9,new TournamentLiderBord(){id= 9,Name ="kkk", Score = 930, positin= 9}},
		{10,new TournamentLiderBord(){id= 10,Name ="qqq", Score = 92, positin= 10}},
		{11,new TournamentLiderBord(){id= 11,Name ="lll", Score = 91, positin= 11}},
		{12,new TournamentLiderBord(){id= 12,Name ="www", Score = 90, positin= 12}},
		{13,new TournamentLiderBord(){id= 13,Name ="eee", Score = 900, positin= 13}},
		{14,new TournamentLiderBord(){id= 14,Name ="rrr", Score = 8, positin= 14}},
		{15,new TournamentLiderBord(){id= 15,Name ="ttt", Score = 7, positin= 15}},
		{16,new TournamentLiderBord(){id= 16,Name ="yyy", Score = 6, positin= 16}},
		{17,new TournamentLiderBord(){id= 17,Name ="uuu", Score = 500, positin= 17}},
		{18,new TournamentLiderBord(){id= 18,Name ="iii", Score = 4, positin= 18}},
		{19,new TournamentLiderBord(){id= 19,Name ="ooo", Score = 30, positin= 19}},
		{20,new TournamentLiderBord(){id= 0,Name ="empty", Score = 0, positin= 0}}
	};
	
	BoolCell showState = new BoolCell(false);

	private void Start()
	{
	}

	/// <summary>
	/// Each pass swaps keys j and j+1 when the lower key has the smaller Score, which carries the
	/// smallest remaining Score to the last unsorted key. Equal scores never swap, so aaa stays
	/// ahead of ccc at 99. The sort moves entries between keys but leaves each positin unchanged.
	/// </summary>
	public void RewriteLiderBoard()
	{
		for (var i = 1; i <= dictLiderBord.Count; i++)
		{
			// Set when this pass swaps anything; a pass with no swap means the order is final, and
			// the loop ends early.
			var sorted = false;

			// Because i starts at 1, j+1 never exceeds Count.
			for (var j = 1; j <= dictLiderBord.Count - i; j++)
			{
				if (dictLiderBord[j].Score < dictLiderBord[j + 1].Score)
				{
					var buf = dictLiderBord[j];
					
					dictLiderBord[j] = dictLiderBord[j + 1];
					dictLiderBord[j + 1] = buf;

					sorted = true;
				}
			}

			if (!sorted) break;
		}
		
		WriteTable();
	}
	
	
	public void WriteTable()
	{
		// FirstOrDefault yields a default pair with Key 0 when no entry has id 43, so a missing id
		// takes the else branch, the same as ranks 1 to 3.
		if (dictLiderBord.FirstOrDefault(val => val.Value.id == 43).Key > 3)
		{
			 var sampleValue = dictLiderBord[1];
			 PositionGridText1.text = " 1 == " + sampleValue.Name + " "+ sampleValue.Score;
			 sampleValue = dictLiderBord[2];
			 PositionGridText2.text = " 2 == " + sampleValue.Name + " "+ sampleValue.Score;
			 sampleValue = dictLiderBord[3];
			 PositionGridText3.text = " 3 == " + sampleValue.Name + " "+ sampleValue.Score;
			 // k is the rank of the id 43 entry; rank 7, for example, gives the text " 7 == "
			 // followed by its name and score.
			 var k = dictLiderBord.FirstOrDefault(val => val.Value.id == 43).Key;
			 sampleValue = dictLiderBord[k];
			 PositionGridTextOther.text = " " + k + " == " + sampleValue.Name + " " + sampleValue.Score;
		}
		else
		{
			// After sorting the initial data, this shows bbb 998, kkk 930, eee 900 and uuu 500 as
			// ranks 1 to 4.
			var sampleValue = dictLiderBord[1];
			PositionGridText1.text = " 1 == " + sampleValue.Name + " "+ sampleValue.Score;
			sampleValue = dictLiderBord[2];
			PositionGridText2.text = " 2 == " + sampleValue.Name + " "+ sampleValue.Score;
			sampleValue = dictLiderBord[3];
			PositionGridText3.text = " 3 == " + sampleValue.Name + " "+ sampleValue.Score;
			sampleValue = dictLiderBord[4];
			PositionGridTextOther.text =  " 4 == " + sampleValue.Name + " "+ sampleValue.Score;
		}
	}


	void OnEnable()
	{
		// Show only fills its fields when passed true, so false leaves them as they are.
		cheats.Show(false);
	}
	
	/// <summary>
	/// One leaderboard row: an id that WriteTable matches against 43, a display Name, a stored
	/// positin and a double Score that the sort compares.
	/// </summary>
	public class TournamentLiderBord
	{
		public int id;
		public string Name;
		public int positin;
		public TournamentLiderBord()
		{ }
		public double Score;
	}
	
}
