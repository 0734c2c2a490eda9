/*
 * Holds references to a set of buttons, input fields, a tutorial toggle and a chapter dropdown;
 * this class does not wire them to anything. Show(true) copies the current enemy HP multiplier and
 * player level from primalBody into the two input fields. Show(false) changes nothing.
 */
using System;
using System.Collections.Generic;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

public class CrystalStats : InstanceBehaviour
{
	public ConnectionCollector collector;
	public Text CrystalText;
	public Button AddCrystalButton;
	public Button clearProgressButton;
	public Button openAllNodes;
	public Button giveAllCards;
	public Button give50Resources;
	public Button give5Consumables;
	public Button give10Duplicates;
	public Button setEnemyHP;
	public Button finsihQuest;
	public Button returnRandomQuest;
	public InputField enemyHP;
	public InputField cutscene;
	public Button startCutscene;
	public Button setPlayerLevel;
	public InputField playerLevel;
	public Button skipChest;
	public Button addChest;
	public Button reloadPrimalBody;
	public Button refreshShop;
	public Button resetBeatenMarkers;
	public Button resetIntro;

	public Toggle Tutorials;

	public Dropdown chapters;

	public void Show(bool state)
	{
		if (state)
		{
			enemyHP.text = primalBody.enemyHpMultiplier.value.ToString();
			playerLevel.text = primalBody.level.value.ToString();
		}
	}

	public void Awake()
	{
		
	}

	/// <summary>
	/// A chapter's player state: a level pair, acorn and win/loss counts, two coefficients,
	/// resources by name, and cards as string-int-int triples. The builds and tutorials lists start
	/// with fixed default entries.
	/// </summary>
	class ChapterStateData
	{
		public UniRx.Tuple<int, int> level;
		public int acorn;
		public int victoryCount;
		public int defeatCount;
		public float winDefCoefCampaign;
		public float winDefCoefRandom;
		public Dictionary<string, int> resources;
		public List<UniRx.Tuple<string, int, int>> cards;
		public List<string> unlockedMonsters;

		public List<List<string>> builds = new List<List<string>>()
		{
			new List<string>(){"Woody","Shotgun","DiscoBalls","Grenade","BeeHive", "IcicleBow", "PurgeOne", "Refrigerator"},
			new List<string>(){"frog", "rabbit"},
		};
		
		public List<string> tutorials = new List<string>(){"FirstDamageTaken", "FirstHeal", "InvulnerabilityExplain", "MonsterDetailsExplain", "InvulnerabilityExplain2"};
	}
}
