/*
 * Static hook that appends a one-step cutscene to GameData and registers an empty
 * afterLevelFinished listener; GameData.instance must already be set.
 */
using System.Collections.Generic;
using UnityEngine;

public class GameDataOverrides : MonoBehaviour
{
	public static void Apply(GameController gc, InstanceController ic)
	{
		GameData.AddCutscene(new CutsceneDescription
		{
			name = "testing_shmesting",
			steps = new List<CutsceneStep>
			{
				new CutsceneStep { character = "frog_ui", animation = "idle1", duration = 3f },
			},
		});

		gc.afterLevelFinished.Listen(() =>
		{
		});
	}
}
