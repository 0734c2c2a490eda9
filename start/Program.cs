// The start: plays Unity's part for the game (paths, main scene, frames, typed input). Usage: dotnet run --project start [-- --data DIR] [--online]
using System;
using System.Globalization;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using UnityEngine;
using UnityEngine.UI;
using Debug = UnityEngine.Debug;
using Object = UnityEngine.Object;

public static class Program
{
	const float Frame = 1f / 30f;

	public static int Main(string[] args)
	{
		string data = "run/data";
		for (int i = 0; i < args.Length; i++)
		{
			if (args[i] == "--data" && i + 1 < args.Length)
				data = args[++i];
			else if (args[i] == "--online")
				MainScene.online = true;
		}

		MainScene.Prepare(data);
		if (MainScene.online)
		{
			var server = new StandIns.GameServer(System.IO.Path.Combine(Application.persistentDataPath, "gameserver.json"));
			PrimalBody.remoteUrl = "127.0.0.1";
			PrimalBody.port = server.Port;
		}
		Bootstrap.Start(); // scene 0 loads the main scene at the next frame
		Run(1f);

		string line;
		while ((line = Console.ReadLine()) != null)
		{
			var words = line.Trim().Split(' ', 2);
			var rest = words.Length > 1 ? words[1].Trim() : "";
			switch (words[0])
			{
				case "": break;
				case "list":
					foreach (var path in Clickable().Select(c => PathOf(c.transform)))
						Console.WriteLine(path);
					break;
				case "click": Click(rest); break;
				case "drag": var ends = rest.Split(' '); Drag(ends[0], ends[ends.Length - 1]); break;
				case "focus": EngineHost.SendApplicationFocus(rest != "off"); break;
				case "pause": EngineHost.SendApplicationPause(rest != "off"); break;
				case "type":
					var field = Resources.FindObjectsOfTypeAll<InputField>()
						.FirstOrDefault(f => f.gameObject.activeInHierarchy && rest.StartsWith(PathOf(f.transform) + " "));
					if (field == null)
						Console.WriteLine("not found: " + rest);
					else
					{
						field.text = rest.Substring(PathOf(field.transform).Length + 1);
						field.onEndEdit.Invoke(field.text);
					}
					break;
				case "wait":
					float seconds;
					if (float.TryParse(rest, NumberStyles.Float, CultureInfo.InvariantCulture, out seconds))
						Run(seconds);
					break;
				case "tap": Input.anyKey = true; Run(0.1f); Input.anyKey = false; break; // a touch anywhere, as InputController reads it
				case "quit": return Quit();
				default: Console.WriteLine("commands: list | click PATH | drag PATH TARGET | focus on|off | pause on|off | type PATH TEXT | tap | wait SECONDS | quit"); break;
			}
			Run(0.2f);
		}
		return Quit();
	}

	static readonly Stopwatch wall = Stopwatch.StartNew();
	static double gameTime;

	/// <summary>Runs frames of 1/30 s for the given game time, paced to the wall clock as Unity's player loop is.</summary>
	public static void Run(float seconds)
	{
		Echo.Install();
		for (float t = 0; t < seconds; t += Frame)
		{
			EngineHost.Frame(Frame);
			Echo.Install();
			gameTime += Frame;
			var ahead = gameTime - wall.Elapsed.TotalSeconds;
			if (ahead > 0)
				Thread.Sleep(TimeSpan.FromSeconds(ahead));
		}
	}

	/// <summary>The console log of the host: the game sets its own log handler (ServerController keeps the client log), so each frame the host puts a tee in front of whatever handler is set.</summary>
	sealed class Echo : ILogHandler
	{
		static readonly ILogHandler console = Debug.logger.logHandler;
		readonly ILogHandler next;
		Echo(ILogHandler next) { this.next = next; }

		public static void Install()
		{
			var current = Debug.logger.logHandler;
			if (current != console && !(current is Echo))
				Debug.logger.logHandler = new Echo(current);
		}

		public void LogFormat(LogType logType, Object context, string format, params object[] args)
		{
			console.LogFormat(logType, context, format, args);
			next?.LogFormat(logType, context, format, args);
		}

		public void LogException(System.Exception exception, Object context)
		{
			console.LogException(exception, context);
			next?.LogException(exception, context);
		}
	}

	/// <summary>The path `list` shows and `click` takes: of active siblings with one name (clones of one prefab, as the battle's cards) the second on is NAME#2, NAME#3..., in sibling order.</summary>
	public static string PathOf(Transform t)
	{
		if (t.parent == null)
			return t.name;
		int n = 1;
		for (int i = 0; i < t.GetSiblingIndex(); i++)
			if (t.parent.GetChild(i).name == t.name && t.parent.GetChild(i).gameObject.activeSelf)
				n++;
		return PathOf(t.parent) + "/" + (n == 1 ? t.name : t.name + "#" + n);
	}

	static int Quit()
	{
		EngineHost.SendApplicationQuit();
		return 0;
	}

	static Component[] Clickable()
	{
		return Resources.FindObjectsOfTypeAll<Button>().Cast<Component>()
			.Concat(Resources.FindObjectsOfTypeAll<Toggle>())
			.Concat(Resources.FindObjectsOfTypeAll<InputField>())
			.Concat(Resources.FindObjectsOfTypeAll<MonoBehaviour>().Where(c => c is UnityEngine.EventSystems.IPointerClickHandler && !(c is Selectable)))
			.Where(c => c.gameObject.activeInHierarchy)
			.ToArray();
	}

	static T Find<T>(string path) where T : Component
	{
		var found = Resources.FindObjectsOfTypeAll<T>().FirstOrDefault(c => PathOf(c.transform) == path && c.gameObject.activeInHierarchy);
		if (found == null)
			Console.WriteLine("not found: " + path);
		return found;
	}

	/// <summary>A drag from one object onto another, as the event system delivers it: begin, a move up past any drag threshold, frames, then the drop with the target under the pointer.</summary>
	public static void Drag(string from, string to)
	{
		var source = Find<Transform>(from);
		var target = Find<Transform>(to);
		if (source == null || target == null)
			return;
		var handlers = source.GetComponents<UnityEngine.EventSystems.IDragHandler>();
		var move = new UnityEngine.EventSystems.PointerEventData(null) { pointerDrag = source.gameObject, delta = new Vector2(0, 100f), dragging = true };
		foreach (var h in handlers.OfType<UnityEngine.EventSystems.IBeginDragHandler>())
			h.OnBeginDrag(move);
		foreach (var h in handlers)
			h.OnDrag(move);
		Run(0.2f);
		var drop = new UnityEngine.EventSystems.PointerEventData(null) { pointerDrag = source.gameObject, pointerCurrentRaycast = new UnityEngine.EventSystems.RaycastResult { gameObject = target.gameObject } };
		foreach (var h in handlers.OfType<UnityEngine.EventSystems.IEndDragHandler>())
			h.OnEndDrag(drop);
	}

	/// <summary>A click as Unity's event system delivers it: the tutorial's full-screen TouchRestrictor swallows it unless it lands on the restrictor's target, and a handler's exception is logged and the frames go on.</summary>
	public static void Click(string path)
	{
		var toggle = Resources.FindObjectsOfTypeAll<Toggle>().FirstOrDefault(c => PathOf(c.transform) == path && c.gameObject.activeInHierarchy);
		var area = Clickable().OfType<UnityEngine.EventSystems.IPointerClickHandler>().FirstOrDefault(c => !(c is Button) && PathOf(((Component)c).transform) == path);
		var clicked = toggle != null ? toggle.transform : area != null ? ((Component)area).transform : Find<Button>(path)?.transform;
		if (clicked == null)
			return;
		if (Blocked(clicked))
		{
			Console.WriteLine("refused (touch restrictor): " + path);
			return;
		}
		try
		{
			if (toggle != null)
				toggle.isOn = !toggle.isOn;
			else if (area != null)
				area.OnPointerClick(new UnityEngine.EventSystems.PointerEventData(null)); // a tap on an area without a button of its own
			else if (clicked.GetComponent<Button>().interactable)
				clicked.GetComponent<Button>().onClick.Invoke(); // as Unity's: a button that is not interactable takes no click
			else
				Console.WriteLine("not interactable: " + path);
		}
		catch (Exception e)
		{
			Debug.LogException(e);
		}
	}

	/// <summary>The restrictor's raycast filter for a click on this object: nothing is laid out here, so a click on its target or inside it is in the target's rect, any other is not.</summary>
	static bool Blocked(Transform clicked)
	{
		var restrictor = MainMenu.inst != null ? MainMenu.inst.restrictor : null;
		if (restrictor == null || !restrictor.gameObject.activeInHierarchy)
			return false;
		var onTarget = false;
		for (var t = clicked; t != null && restrictor.target != null; t = t.parent)
			onTarget |= t == restrictor.target;
		return restrictor.IsRaycastLocationValid(onTarget ? (Vector2)restrictor.target.position : new Vector2(float.NaN, float.NaN), null);
	}
}
