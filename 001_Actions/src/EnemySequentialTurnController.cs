/*
 * Control stops any process already running and starts Run on the action executer; Run yields
 * nothing and ends at once.
 */
using System.Collections;
using UnityEngine;

public class EnemySequentialTurnController : Organism<InstanceController, InstanceController>
{
	IProcessExecution running;
	public EnemySequentialTurnController()
	{
	}

	public void Control()
	{
		if(running != null)
			running.Stop();
		running = root.actionExecuter.Execute(Run(),this);
	}

	IEnumerator Run()
	{
		yield break;
	}
}
