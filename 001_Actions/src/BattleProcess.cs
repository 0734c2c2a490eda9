/*
 * Drives coroutine-style processes. ActionProcess and UIProcess step an enumerator, run each
 * yielded item until it finishes, and then advance the enumerator again. WaitWhile finishes once
 * its condition turns false. A yielded BattleAction or MenuAction is handed to its controller to
 * get a child process, a yielded IProcess is run directly, and a null yield just spends one tick.
 * The owner must call Tick repeatedly and Dispose the process when done; Dispose also releases the
 * running child.
 */
using System.Collections;
using System.Collections.Generic;

public interface IProcess : System.IDisposable {
	bool finished {
		get;
	}
	void Tick(double dt);
}

public class ActionProcess : IProcess {
	IEnumerator generator;
	IProcess current;
	InstanceController ic;
	bool blocking;
	/// <summary>
	/// Defaults to a disposable that does nothing, so Dispose can release it whether or not the
	/// constructor took a pause.
	/// </summary>
	System.IDisposable pauseDisp = new CellUtils.EmptyDisposable();
	
	public ActionProcess(IEnumerator iterator, InstanceController inIc, bool blocking = false) {
		if (inIc != null && !inIc.isAlive) {
			Logger.Say("Coro process with not alive parent");
		}
		ic = inIc;
		generator = iterator;
		this.blocking = blocking;
		// A blocking process holds the controller's paused value at true until Dispose releases
		// the handle.
		if (blocking) {
			pauseDisp = inIc.paused.AffectUnsafe(true);
		}
	}
	public bool finished { get; set; }
	public void Tick(double dt) {
		if (finished) {
			return ;
		}
		
		if (current != null && current.finished) {
			current.Dispose();
			current = null;
		}
		
		if (current == null) {
			finished = !generator.MoveNext();
			if (finished) {
				return ;
			}
			object ob = generator.Current;
			if (ob != null) {
				BattleAction act = ob as BattleAction;
				if (act != null) {
					current = ic.ExecuteAction(act);
					// An action that yields no process counts as done at once, so the generator is
					// advanced again within this same tick.
					if (current == null) {
						Tick(dt);
						return ;
					}
				} else {
					current = ob as IProcess;
				}
				if (current == null) {
					Logger.Say("Something different than ICoro was yielded");
					return ;
				}
			}
		}

		if (current != null) {
			current.Tick(dt);
		}
	}
	public void Dispose() {
		if (current != null) {
			current.Dispose();
		}
		pauseDisp.Dispose();
	}
}

public class UIProcess : IProcess {
	public IEnumerator generator;
	IProcess current;
	GameController owner;
	System.Action dispose;

	public UIProcess(IEnumerator iterator, GameController inOwner, System.Action dispose = null) {
		owner = inOwner;
		generator = iterator;
		this.dispose = dispose;
	}
	public bool finished { get; set; }
	public void Tick(double dt) {
		if (finished) {
			return ;
		}
		
		if (current != null && current.finished) {
			current.Dispose();
			current = null;
		}

		if (current == null) {
			finished = !generator.MoveNext();
			if (finished) {
				return ;
			}
			object ob = generator.Current;
			if (ob != null) {
				if (ob is MenuAction) {
					MenuAction act = ob as MenuAction;
					current = owner.ExecuteAction(act, this);
					if (current == null) {
						Tick(dt);
						return ;
					}
				} else {
					current = ob as IProcess;
				}
				if (current == null) {
					Logger.Say("Something different than ICoro was yielded: " + ob.GetType());
					return ;
				}
			}
		}

		if (current != null) {
			current.Tick(dt);
		}
	}
	public void Dispose() {
		if (current != null) {
			current.Dispose();
		}
		// The optional callback runs after the child is disposed, on every Dispose call.
		if (dispose != null) {
			dispose();
		}
	}
}

public class WaitWhile : IProcess {
	System.Func<bool> checkFunc; 
	public WaitWhile(System.Func<bool> checkFunc) {
		// Checking here means a condition that is already false gives a process that is finished
		// before its first tick.
		this.finished = !checkFunc();
		this.checkFunc = checkFunc;
	}

	public bool finished { get; private set; }
	public void Tick(double dt) {
		finished = !checkFunc();
	}

	public void Dispose() {
		;
	}
}
