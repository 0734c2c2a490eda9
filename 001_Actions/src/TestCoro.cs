/*
 * Unity test component that checks the coroutine tools by logging. Start steps a plain int
 * iterator by hand, then starts Bearutine on an Executer, which Update ticks with the frame time.
 * Bearutine goes through a timed lerp, a fixed wait, waiting on child coroutines, and the
 * AllFinished and AnyFinished composites. After each step it logs the timing it expects.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

class TestCoro : MonoBehaviour
{
    Executer testExecuter;
	IEnumerator Test()
	{
		Logger.Say("start");
		yield return 1;
		Logger.Say("1");

		yield return 2;
		Logger.Say("2");

		yield return 3;
		Logger.Say("3");
	}


	void Start()
    {
		var p = Test2();
		// Each MoveNext and Current pair logs the next value of Test2, so the six calls print 30
		// and then 0 through 4.
		p.MoveNext();
		Logger.Say(p.Current.ToString());
		p.MoveNext();
		Logger.Say(p.Current.ToString());
		p.MoveNext();
		Logger.Say(p.Current.ToString());
		p.MoveNext();
		Logger.Say(p.Current.ToString());
		p.MoveNext();
		Logger.Say(p.Current.ToString());
		p.MoveNext();
		Logger.Say(p.Current.ToString());

        testExecuter = new Executer();
        testExecuter.Execute(Bearutine());
	}

	IEnumerator<int> Test2()
	{
		yield return 30;
		for (var i = 0; i < 30; ++i)
		{
			yield return i;
		}
		yield return 20;
	}

	
	IEnumerator Bearutine()
	{
        Logger.Say("choroval!");
        yield return new Elastic(new ChronoLerp(2f, 0f, 1f,  val=> Logger.Say("chronoVal: " + val)));
		Logger.Say("started wait 3 sec");
		yield return new BattleWait(3f);
        Logger.Say("wait child coroutine");
        yield return testExecuter.Execute(Bearutine2());
		Logger.Say("wait first 2 or 20 sec");
		var longIsFirst = true;
        var coroChild = testExecuter.Execute(Bearutine2());
        yield return coroChild.Wait();
		if (!longIsFirst)
        {
            Logger.Say("3 sec was first, ok");
        }
        else
        {
            Logger.Say("20 sec was first, error");
        }

        Logger.Say("all finished test");
		// AllFinished ends with its slowest child at about 3 seconds, and the AnyFinished block
		// below ends with its fastest at about 0.4 seconds.
		yield return new AllFinished()
		{
			new BattleWait(.4f),
			new BattleWait(3f),
			new BattleWait(2f),
		};
        Logger.Say("all finished should be in 3 sec");

        Logger.Say("any finished test");
        yield return new AnyFinished()
        {
            new BattleWait(.4f),
            new BattleWait(3f),
            new BattleWait(2f),
        };
        Logger.Say("any finished should be in 0.4 sec");
    }

    IEnumerator Bearutine2()
	{
        // Three 3-second waits make this child run about 9 seconds.
        yield return new BattleWait(3f);
        Logger.Say("child first");

        yield return new BattleWait(3f);
        Logger.Say("child second");

        yield return new BattleWait(3f);
		Logger.Say("child finish");
	}

    void Update()
    {
        // Time.deltaTime drives every process started through testExecuter, so all the waits run
        // in frame time.
        testExecuter.Tick(Time.deltaTime);
    }
}
