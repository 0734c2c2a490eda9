/*
 * Drives the game session from startup. Awake starts Init on deprecatedProducer, which checks a
 * server file for an update-required marker, downloads bundles, loads game data and localization,
 * connects to the server, and only then starts LogicLoop on commandProducer. MenuActions enter
 * through PushCommand into commandQueue, and LogicLoop runs them by priority while tracking them
 * in currentlyExecuting. Update ticks every executer each frame. The pause, focus and quit
 * handlers save the player's PrimalBody and keep session and timeout durations in PlayerPrefs.
 */
using System.Collections;
using System.Collections.Generic;
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Object = UnityEngine.Object;
using Random = System.Random;
using Vector3 = UnityEngine.Vector3;
using UnityEngine.SceneManagement;
using UniRx;

/// <summary>
/// Игровой контроллер отвечает за инициализацию игровой сессии и работу над ней.
/// </summary>
public class GameController : InstanceBehaviour
{

	/// <summary>
	/// Read by Init, the save and lifecycle handlers and TickGLobTime; the pause, focus and quit
	/// handlers return early while it is null.
	/// </summary>
	[NonSerialized]
	public PrimalBody				primalBody;
	public static GameController	instance;
	public InstanceLoader			loader;
	public Executer					deprecatedProducer				= new Executer();
	/// <summary>
	/// Runs Sync work, but Update ticks it only while connected and while reconnect is not
	/// suspended, so syncs wait here until then.
	/// </summary>
	public Executer					executerInMenu					= new Executer();					// for menu reducer
	public Cell<PlayerState>		currentState					= new Cell<PlayerState>(PlayerState.Playing);

	[NonSerialized]
	public Cell<PrimalBody>			reactiveBody					= new Cell<PrimalBody>();
	public Cell<bool>				inBattle						= new BoolCell();
	public Cell<bool>				battleTime						= new Cell<bool>(false);

	bool							gamePaused;
	public bool						gameStarted;
	public UnityEngine.Coroutine	time;
	public InstanceScene			instanceScene;
	public BundleController			bundleController				= new BundleController();
	public AnalyticsUtils			analytics;
	public GameObject				ui;

	double							lastTime;

	public string					defaultLocalization				= "ru_Ru";

	public Executer					commandProducer					= new Executer();
	public Executer					menuProducer					= new Executer();
	/// <summary>
	/// True while any non-parallel action runs or any secondary process is still listed; LogicLoop
	/// starts nothing while it is true. Finished secondary processes leave the list only when
	/// LogicLoop prunes them. Assigning to it has no effect.
	/// </summary>
	public bool						busy
	{
		get
		{
			return currentlyExecuting.Any(p => !p.parallel)
				|| secondaryProcesses.Any();
		}
		set
		{
			
		}
	}
	/// <summary>
	/// Also true during EnterMenu; after its first pass, TickGLobTime stops advancing game time
	/// while this is true.
	/// </summary>
	public bool						doingCutscene
	{
		get
		{
			return currentlyExecuting.Any(p => p is PlayCutscene || p is EnterMenu);
		}
		set {}
	}
	public bool						showingAnimation
	{
		get
		{
			return currentlyExecuting.Any(c => c is PlayAnimatorTriggerMenu);
		}
		set {}
	}
	public List<MenuAction>			commandQueue					= new List<MenuAction>();
	protected Cell<MenuAction>		currentAction					= new Cell<MenuAction>(null);
	public List<MenuAction>			currentlyExecuting				= new List<MenuAction>();
	public Stream<MenuAction>		startedAction					= new Stream<MenuAction>();
	public Stream<UniRx.Tuple<ILevelState, bool>> afterLevelFinished	= new Stream<UniRx.Tuple<ILevelState, bool>>();

	public List<IProcess>			secondaryProcesses				= new List<IProcess>();
	public EmptyStream				levelLoaded						= new EmptyStream();

	public Cell<bool>				suspendReconnect				= new Cell<bool>(false);

	public Cell<bool>				anotherClientAuth				= new Cell<bool>(false);
	public Cell<ConnectionStep>		connectionStep					= new Cell<ConnectionStep>(ConnectionStep.Connect);
	
	private void					Awake()
	{
		Logger.Say("start");
		// instance is assigned before Init starts, so code that Init runs can reach this
		// controller through it.
		instance = this;
		analytics.Init();
		// Инициализируем игровую сессию, как корутину. 
		deprecatedProducer.Execute(Init());
	}

	/// <summary>
	/// Wraps the action's coroutine in a UIProcess and adds it to secondaryProcesses, which keeps
	/// busy true until it finishes and is pruned.
	/// </summary>
	public IProcess ExecuteAction(MenuAction act, UIProcess origin)
	{
		UIProcess fr = new UIProcess(act.ApplyCoro(this), this);
		this.secondaryProcesses.Add(fr);
		return fr;
	}

	/// <summary>
	/// Runs forever on commandProducer and does nothing while inBattle is true. Starting an action
	/// does not yield, so when the started action is parallel, another queued action can start in
	/// the same frame; otherwise the next pass sees busy and yields.
	/// </summary>
	public IEnumerator				LogicLoop()
	{
		while (true)
		{
			if (!inBattle.value && commandQueue.Count > 0)
			{
				// Exclusive actions whose type is already running are skipped for this pass but
				// stay queued. OrderByDescending is stable, so equal priorities keep queue order;
				// e.g. priorities [1, 3, 3] pick the first 3.
				var filtered = commandQueue
					.Where(c => !c.exclusive || currentlyExecuting.All(e => e.GetType() != c.GetType()))
					.OrderByDescending(v => v.priority).ToList();

				// Pruning happens before busy is read, so a finished secondary process stops
				// blocking on this same pass.
				secondaryProcesses.RemoveAll(val => val.finished);

				if (!busy && filtered.Count > 0)
				{
					MenuAction act = filtered.First();
					// Removed before it runs so a later pass cannot pick it again.
					commandQueue.Remove(act);

					Logger.Say("Executing " + act, true);
					startedAction.Send(act);
					currentlyExecuting.Add(act);
					// The completion callback removes the action from currentlyExecuting, which is
					// what clears busy and lets exclusive actions of the same type run again.
					commandProducer.Execute(new UIProcess(act.ApplyCoro(this), this, () =>
					{
						currentlyExecuting.Remove(act);
						Logger.Say("Done with " + act, true);
					}));
				}
				else
				{
					yield return null;
				}
			}
			else
			{
				yield return null;
			}
		}
	}

	/// <summary>
	/// The SwitchMenu removal runs before the exclusivity check, so queued switches are cleared
	/// even when the new one is then rejected. The exclusivity check reads the existing entry's
	/// exclusive flag, not the new command's.
	/// </summary>
	public void PushCommand(MenuAction command, bool overrideExclusivity = false, bool first = false)
	{
		if (command is SwitchMenu)
		{
			commandQueue.RemoveAll(action => action is SwitchMenu);
		}

		if (currentlyExecuting.Any(e => e.exclusive && e.GetType() == command.GetType()) ||
			commandQueue.Any(e => e.exclusive && e.GetType() == command.GetType()))
		{
			if (!overrideExclusivity)
			{
				return;
			}
		}

		if (command is PlayCutscene)
		{
			PlayCutscene cs = command as PlayCutscene;
			// Only one cutscene is compared: the running one, or else the first queued one, so a
			// duplicate of a later queued cutscene is still accepted.
			PlayCutscene cscurr = currentlyExecuting.OfType<PlayCutscene>().FirstOrDefault() ??
				commandQueue.OfType<PlayCutscene>().FirstOrDefault();

			if (cscurr != null && cscurr.cutsceneId == cs.cutsceneId)
			{
				return;
			}
		}

		Logger.Say("Push Command " + command);
		// The queue front only wins ties, because LogicLoop sorts by priority first.
		if (first)
		{
			commandQueue.Insert(0, command);
		}
		else
		{
			commandQueue.Add(command);
		}
	}

	/// <summary>
	/// Initialize everything and run after everything
	/// 1. Check Server
	/// 2. Load assets bundle
	/// 3. Init GameData
	/// 4. Activate LoaderClick on Server Connected
	/// 5. Start Game
	/// </summary>
	IEnumerator						Init()
	{
		lastTime = Time.time;

		System.Environment.SetEnvironmentVariable("MONO_REFLECTION_SERIALIZER", "yes");

		AnalyticsUtils.Loading("app_started", Time.realtimeSinceStartup);

		// The first localization load, which runs before bundles arrive; it is loaded again with
		// false once bundles and game data are in.
		LocalizationManager.instance = LocalizationManager.getLocalization(Application.isEditor ? defaultLocalization : LocalizationManager.defaultLocale.value, true);
		Logger.Say("Got localization", true);

		Application.backgroundLoadingPriority = UnityEngine.ThreadPriority.Low;
		string url = ServerController.UrlForRootOfVersion("isoldrelease.txt");
		WWW www = null;
		// A 404 ends the check and startup continues, and other errors retry every 3 s. A body of
		// exactly isoldrelease shows the NeedUpdate popup and then waits forever, which halts
		// startup.
		while (www == null || !String.IsNullOrEmpty(www.error))
		{
			www = new WWW(url);
			yield return new WaitWhile(() => !www.isDone);
			if (!String.IsNullOrEmpty(www.error))
			{
				if (www.error.Contains("404"))
				{
					break;
				}
				yield return new WaitForSeconds(3f);
			}
			else
			{
				if (www.text == "isoldrelease")
				{
					PopupController.Show(PopupType.NeedUpdate, String.Empty, true);
					yield return new WaitWhile(() => true);
				}
				break;
			}
		}
		www.Dispose();
		yield return 0;

		Logger.Say("Start Loading", true);

		Logger.Say("Load bundles", true);
		string loading = Localization.GetLocale("downloading", LocalizationDataType.ui);

		AnalyticsUtils.Loading("download_started", Time.realtimeSinceStartup);

		// Marking Connected here also lets Update tick executerInMenu.
		if (!ServerController.instance.useServer)
		{
			connectionStep.value = ConnectionStep.Connected;
		}

		StartCoroutine(WwwLoader.LoadAllWww());
		// Updates the caption and fill every frame until WwwLoader stops asking to wait; e.g. a
		// progress of 0.456 shows 46%.
		yield return new WaitWhile(() =>
		{
			int c = Mathf.RoundToInt(WwwLoader.loaddAllWwwProgress * 100);
			loader.caption.text = loading + " " + c + "%";
			loader.fill.fillAmount = WwwLoader.loaddAllWwwProgress;
			return WwwLoader.needWait;
		});
        yield return InstanceLoader.CacheResource("content/", "sounds/ui", ".asset");

        AnalyticsUtils.Loading("download_finished", Time.realtimeSinceStartup);
		Logger.Say("Loading bundles Done", true);
		
		GameData.instance = GameDataLoader.getGameData();
		LocalizationManager.instance = LocalizationManager.getLocalization(Application.isEditor ? defaultLocalization : LocalizationManager.defaultLocale.value, false);
		yield return null;
		Logger.Say("Got game data", true);

		loader.Init();
		Localization.Localize(loader.caption, "connecting");
		yield return new CoroProcess(ServerController.instance.Init(), null);
		PrimalBody pb = primalBody;
		// Here downloading is sped up and startup waits until progress reaches 1, not just until
		// needWait clears.
		if (ServerController.instance.useRemoteBundles && pb != null && pb.currentChapter.value > 0)
		{
			WwwLoader.speedUpDownload = true;
			yield return new WaitWhile(() =>
			{
				int c = Mathf.RoundToInt(WwwLoader.loaddAllWwwProgress * 100);
				loader.caption.text = loading + " " + c + "%";
				loader.fill.fillAmount = WwwLoader.loaddAllWwwProgress;
				return (WwwLoader.loaddAllWwwProgress < 1f);
			});			
		}

		// Without a server, the player state comes from the local save file.
		if (!ServerController.instance.useServer)
		{
			LoadBear();
		}

		AnalyticsUtils.Loading("server_connected", Time.realtimeSinceStartup);
		Logger.Say("Connected", true);
		Localization.Localize(loader.caption, "loading");

		System.Diagnostics.Stopwatch sw = new System.Diagnostics.Stopwatch();
		sw.Start();
		AnalyticsUtils.Loading("load_started", Time.realtimeSinceStartup);
		MainMenu.inst.Init();
		// A beaten first marker opens the Campaign screen; otherwise the same marker is entered as
		// a level further down.
		if (primalBody.chapters[0].markers[0].beaten)
		{
		    MainMenu.LoadScreen(MenuCategory.Campaign);
        }

		AnalyticsUtils.Loading("load_finished", Time.realtimeSinceStartup);
		Resume(Time.realtimeSinceStartup);

		primalBody.instanceController.silent = false;
		// run normal activity
		commandProducer.Execute(LogicLoop());
		sw.Stop();
		// Seconds and Milliseconds are components, not totals, so 1.25 s logs as 1 s, 250 ms, and
		// any whole minutes are left out.
		Logger.Say("Init took " + sw.Elapsed.Seconds + " s, " + sw.Elapsed.Milliseconds + " ms", true);
		yield return null;
		loader.ShowLoader(false);
		AnalyticsUtils.Loading("game_screen_opened", Time.realtimeSinceStartup);

		if (PlayerPrefs.GetInt("isFirstStart", 0) == 0)
		{
			AnalyticsUtils.FirstOpen();
			PlayerPrefs.SetInt("isFirstStart", 1);
			PlayerPrefs.Save();
		}
		
        // GoInstance only queues EnterLevel, which runs once LogicLoop picks it up.
        if (!primalBody.chapters[0].markers[0].beaten)
        {
            GoInstance(primalBody.chapters[0].markers[0]);
        }

		LocalNotifications.CancelAllNotifications();
		SoundManager.Instance.Init(primalBody);
		AnalyticsUtils.BindCustomDimensions();
		AnalyticsUtils.CheckProgressDrop();
		
	}
	
	static string savePath
	{
		get
		{
			// savePath is the file that SavePlayerData writes and LoadBear reads.
			return Application.persistentDataPath + "/bearView.dat";
		}
	}

	static string savePathLog
	{
		get
		{
			return Application.persistentDataPath + "/log_important.txt";
		}
	}

	static string replaySave
	{
		get
		{
			return Application.persistentDataPath + "/replay.dat";
		}
	}

	static string commandsSave
	{
		get
		{
			return Application.persistentDataPath + "/commandHistory.dat";
		}
	}

	/// <summary>
	/// Falls back to PrimalBody.Create when the file is missing or deserialization throws; the
	/// error and any inner error are logged. A globalTime of 0 is set to the current Unix seconds
	/// before the body is applied.
	/// </summary>
	public void LoadBear()
	{
		System.Diagnostics.Stopwatch sw = new System.Diagnostics.Stopwatch();
		sw.Start();
		PrimalBody bear = null;

		if (File.Exists(savePath))
		{
			string loadUserData = File.ReadAllText(savePath);

			try
			{
				bear = PrimalBody.stringToPrimalBody(loadUserData);
			}
			catch (System.Exception e)
			{
				Logger.Say("deserialization error: " + e.Message + e.StackTrace);
				if (e.InnerException != null)
				{
					Logger.Say("deserialization error: " + e.InnerException.Message + e.InnerException.StackTrace);
				}
			}
		}

		if (bear == null)
		{
			bear = PrimalBody.Create();
		}

		if (bear.globalTime.value == 0)
		{
			// Calls GetNow on bear, so the primalBody field need not be set yet.
			bear.globalTime.value = (bear.GetNow() - new DateTime(1970, 1, 1, 0, 0, 0, 0)).TotalSeconds;
		}
		sw.Stop();
		Logger.Say("LoadBear " + sw.Elapsed.Seconds + " s, " + sw.Elapsed.Milliseconds + " ms", true);
		sw.Reset();

		sw.Start();
		PrimalBody.ApplyPrimalBody(bear);
		sw.Stop();
		// Published only after ApplyPrimalBody, so subscribers receive a body that has already
		// been applied.
		reactiveBody.value = bear;
		Logger.Say("ApplyPrimalBody " + sw.Elapsed.Seconds + " s, " + sw.Elapsed.Milliseconds + " ms", true);
	}

	/// <summary>
	/// Defers the message: it is applied to primalBody and sent when executerInMenu next ticks.
	/// </summary>
	public void				Sync(SyncMessage message)
	{
		executerInMenu.Execute(JustExecute(() =>
		{
			message.Do(primalBody);
			message.Send();
		}));
	}

	/// <summary>
	/// Lets executers run a plain action as a coroutine; the action runs on the first step, which
	/// also ends it.
	/// </summary>
	public IEnumerator		JustExecute(Action action)
	{
		action();
		yield break;
	}

	/// <summary>
	/// menuProducer and executerInMenu tick on unscaled time, so they keep running while timeScale
	/// is 0.
	/// </summary>
	void Update()
	{
		deprecatedProducer.Tick(Time.deltaTime);
		commandProducer.Tick(Time.deltaTime);
		menuProducer.Tick(Time.unscaledDeltaTime);
		if (!suspendReconnect.value &&
			connectionStep.value == ConnectionStep.Connected)
		{
			executerInMenu.Tick(Time.unscaledDeltaTime);	
		}
	}

	/// <summary>
	/// Once a second, sets globalTime to the current Unix seconds and ticks globalTimeExecuter by
	/// the elapsed delta. While a cutscene runs after the first pass, globalTime stays frozen, so
	/// the next pass delivers the whole gap as one larger delta.
	/// </summary>
	public IEnumerator			TickGLobTime()
	{
		bool ongoing = false;
		while (true)
		{
			if (!gameController.doingCutscene || !ongoing)
			{
				double t = (primalBody.GetNow() - new DateTime(1970, 1, 1, 0, 0, 0, 0)).TotalSeconds;
				primalBody.now.value = primalBody.GetNow();
				double delta = t - primalBody.globalTime.value;
				primalBody.globalTime.value = t; // PrimalBody backend time
				if (!ongoing)
				{
					ongoing = true;
					primalBody.floatTime.value = 1f;
				}
				primalBody.floatTime.value = (float) delta; // PrimalBody time that we can use in frame like update function
				primalBody.globalTimeExecuter.Tick((float) delta);
			}
			primalBody.nowIgnoreCutscene.value = primalBody.GetNow();
			// nowIgnoreCutscene updates every pass, but nowWithoutBattleTime is sent only while
			// reconnect is not suspended.
			if (!gameController.suspendReconnect.value)
			{
				primalBody.nowWithoutBattleTime.Send(primalBody.GetNow());	
			}
			yield return new WaitForSeconds(1);
		}
	}

	void HandleOnPlayModeChanged()
	{

	}

	/// <summary>
	/// Flushes build ids, then overwrites the whole save file with the serialized body.
	/// </summary>
	public void SavePlayerData()
	{
		Logger.Say("saving bear to: " + savePath, true);
		primalBody.FlushBuildIds();

		string saveUserData;
		saveUserData = PrimalBody.primalBodyToString(primalBody);
		File.WriteAllText(savePath, saveUserData);
		if (primalBody.instanceController.replay != null && primalBody.instanceController.replay.timedInput.Count > 0)
		{
		}
	}

	public void OnApplicationPause(bool pause)
	{
		Logger.Say("on application pause" + (primalBody != null), true);
		if (primalBody == null)
		{
			return;
		}

		string timeoutStart = PlayerPrefs.GetString("timeoutStart", DateTime.UtcNow.ToString());
		DateTime timoutStartDate = DateTime.Parse(timeoutStart);
		// Without a server, lastPingDateTime is set to now on both pause and resume.
		if (!ServerController.instance.useServer)
		{
			primalBody.lastPingDateTime.value = DateTime.UtcNow;
		}
		if (!pause)
		{
			Resume();
		}
		// Pausing saves the body and stamps timeoutStart, which Resume later reads to measure time
		// spent in the background.
		if (pause)
		{
			SavePlayerData();
			PlayerPrefs.SetString("timeoutStart", DateTime.UtcNow.ToString());
			Logger.Say("Timeout Start : " + timoutStartDate);
			PlayerPrefs.Save();
		}
	}

	/// <summary>
	/// Adds the seconds since timeoutStart to timeoutDuration; e.g. 30 stored plus a 45 s pause
	/// gives 75. A new session starts when timeoutStart was never set or is older than
	/// SESSION_TIMEOUT_SECONDS.
	/// </summary>
	void Resume(float loadTime = 0)
	{
		string timeoutStart = PlayerPrefs.GetString("timeoutStart", DateTime.UtcNow.ToString());
		DateTime timoutStartDate = DateTime.Parse(timeoutStart);
		string timeoutDurationString = PlayerPrefs.GetString("timeoutDuration", "0");
		double timeoutDuration = double.Parse(timeoutDurationString);
		timeoutDuration += (DateTime.UtcNow - timoutStartDate).TotalSeconds;
		PlayerPrefs.SetString("timeoutDuration", timeoutDuration.ToString());			
		Logger.Say("Timeout duration : " + timeoutDuration);
		PlayerPrefs.Save();

		// Read a second time with a MinValue default, because the first read defaults to now and
		// could never show the key was missing.
		string timeoutStartPrefs = PlayerPrefs.GetString("timeoutStart", DateTime.MinValue.ToString());
		timoutStartDate = DateTime.Parse(timeoutStartPrefs);
		if (timoutStartDate == DateTime.MinValue ||
			(DateTime.UtcNow - timoutStartDate).TotalSeconds > AnalyticsUtils.SESSION_TIMEOUT_SECONDS)
		{
			SessionStart(loadTime);
		}
	}

	/// <summary>
	/// After the first session, reports the previous session's length minus its timeout time,
	/// rounded to 0.1 min; e.g. 600 s since sessionStart with 120 s of timeout gives 8. It then
	/// resets the timers and increments sessionNumber.
	/// </summary>
	public void SessionStart(float loadTime)
	{
		int sessionNumber = PlayerPrefs.GetInt("sessionNumber", 0);
		if (sessionNumber != 0)
		{
			string sessionStartString = PlayerPrefs.GetString("sessionStart", DateTime.UtcNow.ToString());
			DateTime sessionStart = DateTime.Parse(sessionStartString);
			double sessionDuration = (DateTime.UtcNow - sessionStart).TotalSeconds;
			TimeSpan actualSessionDuration = TimeSpan.FromSeconds(sessionDuration - double.Parse(PlayerPrefs.GetString("timeoutDuration", "0")));
			double minutes = Math.Round(actualSessionDuration.TotalMinutes, 1);
			AnalyticsUtils.SessionEnd(minutes.ToString());	
			Logger.Say("Session duration : " + minutes);
		}

		sessionNumber++;
		PlayerPrefs.SetString("timeoutDuration", "0");
		PlayerPrefs.SetString("sessionStart", DateTime.UtcNow.ToString());
		PlayerPrefs.SetInt("sessionNumber", sessionNumber);
		PlayerPrefs.SetString("timeoutStart", DateTime.UtcNow.ToString());
		PlayerPrefs.Save();

		LocalyticsUnity.Localytics.SetCustomDimension(2, AnalyticsUtils.ParseSessionGroup(sessionNumber));

		AnalyticsUtils.SessionStart(loadTime);
		Logger.Say("Session number : " + sessionNumber);
	}

	public void OnApplicationFocus(bool focus)
	{
		Logger.Say("on application focus" + (primalBody != null), true);
		if (primalBody == null)
		{
			return;
		}
		// Losing focus saves the body and sends local notifications; regaining focus cancels them.
		if (!focus)
		{
			SavePlayerData();
			LocalNotifications.SendAll(primalBody);
		}
		else
		{
			LocalNotifications.CancelAllNotifications();
		}
	}

    /// <summary>
    /// The returned stream goes to the queued EnterLevel, so the caller can observe the battle
    /// result once the level runs.
    /// </summary>
    public OnceStream<BattleResult>	GoInstance(ILevelState level)
    {
        AnalyticsUtils.SendDevFightAnalitic(level, true);
        loader.LoadInstance();
	    OnceStream<BattleResult> result = new OnceStream<BattleResult>();
		PushCommand(new EnterLevel(level, result));
	    return result;
    }

	public void GoMenu(bool success, bool dead, ILevelState level)
	{
		PushCommand(new EnterMenu(success, dead, level));
	}

	[DontRemove]
    public void OnApplicationQuit()
    {
		Logger.Say("on application quit" + (primalBody != null), true);
		if (primalBody == null)
        {
                return;
        }

		TimeSpan span = DateTime.UtcNow - primalBody.lastPingDateTime.value;
		// Stored as whole minutes, a dot and leftover seconds; e.g. 125 s becomes 2.5, where 5
		// means seconds, not a fraction.
		PlayerPrefs.SetString("spanLastPingAndClose", string.Format("{0}.{1}", (int) span.TotalMinutes, span.Seconds));
		PlayerPrefs.SetInt("PrimalBodyStateInt", primalBody.GetStateInt());

		SavePlayerData();
		PlayerPrefs.Save();
	}

	public static Utils.RandomGenerator	random = new Utils.RandomGeneratorSilent(42);
	
	/// <summary>
	/// Cards whose value is not the matching container type are dropped; levelLoaded is sent only
	/// after loader.Load completes.
	/// </summary>
	public IEnumerator	LoadLevelCoro(LevelSteps level)
	{
		List<AbilityContainer> abilities = primalBody.selectedDeck.value
			.currBuild(CardType.Ability).Select(c => c.value as AbilityContainer)
			.Where(v => v != null).ToList();

		List<PassiveContainer> pets = primalBody.selectedDeck.value
			.currBuild(CardType.Passives).Select(c => c.value as PassiveContainer)
			.Where(v => v != null).ToList();

		List<ConsumableContainer> boosters = primalBody.selectedDeck.value
			.currBuild(CardType.Consumable).Select(c => c.value as ConsumableContainer)
			.Where(v => v != null).ToList();

		yield return loader.Load(level, abilities, pets, boosters);

		levelLoaded.Send();
	}
}
