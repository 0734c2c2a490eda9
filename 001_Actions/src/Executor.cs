/*
 * Runs a set of IProcess objects side by side. Execute appends a process, or a CoroProcess built
 * from an enumerator, to a linked list and returns an Execution handle that can stop it or report
 * whether it finished. Each Tick advances every process once in list order and drops those that
 * finished; Terminate and Dispose end processes early. IgnorantExecuter ticks the same list but
 * throws away BattleWait processes untouched, so those delays are skipped.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;

public interface IProcessExecuter : IDisposable {
	IProcessExecution Execute(IProcess process);
	IProcessExecution Execute(IEnumerator enumerator, ILivingState livingState = null);
}

public class Executer : IProcessExecuter {
	public LinkedList<IProcess> bearutines = new LinkedList<IProcess>();
	protected Action disposeAction;

	protected class Execution : IProcessExecution {
		public IProcess coro;
		public Executer parent;
		public void Stop() {
			parent.Terminate(coro);
			coro = null;
		}
		public bool finished {
			get {
				if (coro == null) { Logger.Say("fuck"); }
				return coro.finished;
			}
		}
	}

	public IProcessExecution Execute(IEnumerator bearutine, ILivingState owner, Action dispose = null) {
		if (bearutine == null) {
			return default(IProcessExecution);
		}

		var coro = new CoroProcess(bearutine, owner);

		bearutines.AddLast(coro);
		// Only the callback from the latest call of this overload is kept; Dispose runs it once
		// and then clears it.
		disposeAction = dispose;
		return new Execution { coro = coro, parent = this };
	}

	public IProcessExecution Execute(IEnumerator enumerator, ILivingState livingState = null) {
		return Execute(new CoroProcess(enumerator, livingState));
	}

	public IProcessExecution Execute(IProcess bearutine) {
		if (bearutine == null) {
			Logger.Say("Wtf?");
		}
		bearutines.AddLast(bearutine);
		return new Execution { coro = bearutine, parent = this };
	}

	public IProcessExecution Delay(Action act, float time, ILivingState owner = null) {
		return Execute(DelayCoro(act, time), owner);
	}

	IEnumerator DelayCoro(Action act, float time) {
		yield return new BattleWait(time);
		act();
	}

	public void Terminate(IProcess coro) {
		if (coro == null) {
			return;
		}
		coro.Dispose();
		bearutines.Remove(coro);
	}

	public virtual void Tick(float dt) {
		if (bearutines.Count == 0) {
			return ;
		}

		LinkedListNode<IProcess> it = bearutines.First;
		// Finished processes are disposed at once but removed only after the walk, so the list is
		// not changed while it is traversed.
		List<IProcess> finishedBearutines = null;
		while (true) {
			var bearutine = it.Value;
			bearutine.Tick(dt);
			if (bearutine.finished) {
				bearutine.Dispose();
				if (finishedBearutines == null) {
					finishedBearutines = new List<IProcess>();
				}
				finishedBearutines.Add(bearutine);
			}
			// Next is read after the tick, so a process appended during this pass is also ticked
			// in it.
			if (it.Next == null) {
				break;
			}
			it = it.Next;
			;
		}
		if (finishedBearutines != null) {
			foreach (var bear in finishedBearutines) {
				bearutines.Remove(bear);
			}
		}
	}

	public bool empty {
		get {
			return bearutines.Count == 0;
		}
	}

	public void Dispose() {
		while (bearutines.Count > 0) {
			var first = bearutines.First.Value;
			first.Dispose();
			bearutines.Remove(first);
		}
		if (disposeAction != null) {
			disposeAction();
		}
		disposeAction = null;
	}
}

public class IgnorantExecuter : Executer {
	public override void Tick(float dt) {
		if (bearutines.Count == 0) {
			return ;
		}
		
		LinkedListNode<IProcess> it = bearutines.First;
		while (true) {
			var bearutine = it.Value;
			// Next is taken before the current node can be removed; a process appended while the
			// last node ticks waits for the next pass.
			var next = it.Next;
			if (bearutine is BattleWait) {
				bearutine.Dispose();
				bearutines.Remove(it);
			} else {
				bearutine.Tick(dt);
				if (bearutine.finished) {
					bearutine.Dispose();
					bearutines.Remove(it);
				}
			}
			if (next == null) {
				return ;
			}
			it = next;
			;
		}
	}
}
