/*
 * Keeps two static timers and their intervals, one minute and five seconds, in milliseconds.
 * generate only sets a local to zero. generateChallengeQuestsIds logs, creates a random source, a
 * quest controller and an empty result list, and turns off the progress timer if one has been
 * assigned. It then visits every location descriptor in the game data with an empty loop body.
 */
using System;
using System.Collections.Generic;
using System.Timers;
using UnityEngine;
using MsgPack.Serialization;

public class ChallengeQuestController
{
	public static Timer timer;
	public static Timer timerProgress;
	private static double timerInterval = 60 * 1000;
	private static double timerProgressInterval = 5 * 1000;
	
	public ChallengeQuestController()
	{
	}
	
	public static void generate()
    {
    	double deltaTime = 0;
    }
    
    public static void generateChallengeQuestsIds()
    {
    	Logger.Say("generate ChallengeQuest");
    	
    	System.Random random = new System.Random();

    	QuestController questController = new QuestController();

		List<ChallengeQuest> result = new List<ChallengeQuest>();

		// timerProgress is static and stays null until something assigns it, so it is checked
		// before use.
		if (timerProgress != null)
			timerProgress.Enabled = false;

        foreach (LocationDescriptor locationDescr in GameData.instance.locations)
        {
 
        }
    }
}
