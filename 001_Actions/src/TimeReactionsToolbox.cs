/*
 * Helpers for time-driven behaviour built on a shared delta-time stream dt. Factories create
 * accumulators registered with this organism, and reactive time spans run effects while an active
 * flag holds. WaitableChain is a sequence of coroutine steps; Connect ties an event or an
 * accumulator's filled stream to a chain's Go. Each Go runs the chain's steps one after another
 * through the Executer. dt must be set before the factories are used, since they subscribe to it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;


[Serializable]
public class TimeReactionsToolbox : Organism< AbilityController, InstanceController >{
    [NonSerialized]
    protected IStream<float> dt;
    
    protected class EventInTime : ConnectionCollector {
        public IStream<float> dt;
        public IEmptyStream e;
        
        public EventInTime (IStream<float> dt, IEmptyStream e) {
            this.dt = dt;
            this.e = e;
        }
    }
    
    
    public class ReactiveTimeSpan : ConnectionCollector {
        public ICell<bool> active;
        /// <summary>
        /// Holds subscriptions made for the current activation; it is cleared whenever active turns
        /// false, so During, OnUpdate and Each effects end with the span.
        /// </summary>
        ConnectionCollector temp = new ConnectionCollector();
        
        private IStream<float> dt;
        private IEmptyStream activate;

        public ReactiveTimeSpan(ICell<bool> active, IStream<float> dt) {
            this.active = active;
            this.dt = dt;
            
            add = this.active.ListenUpdates((val) => {
                if (!val) {
                    temp.DisconnectAll();
                }
            });
            
            activate = active.When();
            
            // Registers temp in this collector, so disposing the span also releases the
            // per-activation subscriptions.
            add = temp;
        }
        
        public ReactiveTimeSpan OnEnd(Action effect) {
            add = active.When((val) => !val).Listen(effect);
            return this;
        }
        
        public ReactiveTimeSpan During(Func<IDisposable> effect) {
            add = activate.Listen(() => {
                temp.add = effect();
            });
            return this;
        }
        
        public ReactiveTimeSpan OnUpdate(Action<float> update) {
            add = activate.Listen(() => {
                temp.add = dt.Listen(update);
            });
            return this;
        }
        
        /// <summary>
        /// Keeps the remainder after each firing and fires at most once per delta. With seconds 1,
        /// deltas of 0.6 and 0.6 fire once and leave 0.2; a single delta of 2.5 fires once and
        /// leaves 1.5 for the next delta.
        /// </summary>
        public ReactiveTimeSpan Each(float seconds, Action update) {
            add = activate.Listen(() => {
                var timer = Utils.Wrap(0f);
                temp.add = dt.Listen(f => {
                    timer.value += f;
                    if (timer.value >= seconds) {
                        timer.value -= seconds;
                        update();
                    }
                });
            });
            return this;
        }
    }
    
    /// <summary>
    /// Each event restarts the timer, and the returned span follows the timer's active cell, so its
    /// effects run from the restart until the timer stops.
    /// </summary>
    protected TimeReactionsToolbox.ReactiveTimeSpan StartTimeSpanOnEvent(IEmptyStream e, IAccumulator activeTimer) {
        collect = e.Listen(activeTimer.Restart);
        var s = new ReactiveTimeSpan(activeTimer.active, dt);
        collect = s;
        return s;
    }
    
    /// <summary>
    /// Starts at once by default, so progress begins at 1 and counts down.
    /// </summary>
    protected IAccumulator TimerBackwards(ICell<float> target, bool start = true) {
        var res = new BackwardAccumulator(dt, target).AddTo(this);
        if (start)
            res.Restart();
        return res;
    }
    
    /// <summary>
    /// Returned unstarted, so it counts nothing until Restart is called.
    /// </summary>
    protected IAccumulator TimerForward(ICell<float> target) {
        return new ForwardAccumulator(dt, target).AddTo(this);
    }
    
    protected EventInTime Event(IEmptyStream stream) {
        return new EventInTime(dt, stream).AddTo(this);
    }
    
    protected void Connect(EventInTime e, WaitableChain actionChain) {
        collect = e.e.Listen(actionChain.Go).AddTo(this);
    }

    protected void Connect(IAccumulator e, WaitableChain actionChain) {
        collect = e.filled.Listen(actionChain.Go).AddTo(this);
    }

    public class WaitableChain : IDisposable{
        private List<Func<IEnumerator>> processes = new List<Func<IEnumerator>>();
        
        private List<Func<IEnumerator>> finalProcesses = new List<Func<IEnumerator>>();
        
        public ConnectionCollector tails = new ConnectionCollector();
        public List<Func<IDisposable>> sideEffects = new List<Func<IDisposable>>();
        
        Executer execute;
        ILivingState parent;

        public CoroMutex goMutex;
        
        public WaitableChain(Executer exec, ILivingState _parent) {
            repeatNum = 1;
            execute = exec;
            parent = _parent;
        }
        
        /// <summary>
        /// Yields once before calling the action, so every Do or Final step takes at least one
        /// resume.
        /// </summary>
        private IEnumerator ActionToProcess(Action act) {
            yield return null;
            act();
        }

        public WaitableChain Do(Action act) {
            processes.Add(() => ActionToProcess(act));
            return this;
        }
        
        public WaitableChain Final(Action act) {
            finalProcesses.Add(() => ActionToProcess(act));
            return this;
        }
        
        public WaitableChain Wait(Func<IEnumerator> act) {
            processes.Add(act);
            return this;
        }
        
        /// <summary>
        /// The duration is read when the step starts, on every run, not when the chain is built.
        /// </summary>
        public WaitableChain Wait(Func<float> act) {
            processes.Add(() => Wait(act()));
            return this;
        }
        
        private IEnumerator Wait(float time) {
            yield return new BattleWait(time);
        }

        public void AlsoDo(Action act) {
            processes.Add(() => ActionToProcess(act));
        }
        
        private IEnumerator GoRoutine() {
            var run = new ConnectionCollector();
            // Adding the run to tails lets Dispose tear down runs still in progress; with goMutex
            // set, runs wait their turn instead of overlapping.
            tails.add = run;
            if (goMutex != null)
                yield return goMutex.Lock(run);
            
            // Side effects are created anew on every run, held in a collector of their own, and
            // released at the end by DisconnectAll.
            run.AddRange(sideEffects.Select(eff => eff()));
            // Main steps repeat repeatNum times, which starts at 1: two AddRepeat calls give three
            // passes, and the final steps run once after them.
            for (int i = 0; i < repeatNum; ++i) {
                for (int j = 0; j < processes.Count; ++j) {
                    var proc = processes[j];
                    yield return execute.Execute(proc(), parent).Wait();
                }
            }
            
            for (int j = 0; j < finalProcesses.Count; ++j) {
                var proc = finalProcesses[j];
                yield return execute.Execute(proc(), parent).Wait();
            }
            
            run.DisconnectAll();
        }
        
        int repeatNum;
        public void AddRepeat() {
            repeatNum++;
        }

        public void Go() {
            execute.Execute(GoRoutine(), parent);
        }
        
        /// <summary>
        /// Removes only main steps; final steps and side effects stay.
        /// </summary>
        public void Clear() {
            processes.Clear();
        }
        
        public WaitableChain SideEffect(Func<IDisposable> act) {
            sideEffects.Add(act);
            return this;
        }

        public void Dispose() {
            if (tails != null)
                tails.ForEach(v => v.Dispose());
        }
    }
}
