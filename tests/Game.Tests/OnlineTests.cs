using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using StandIns;
using UnityEngine;
using Xunit;

/// <summary>The online jobs through the game-server stand-in.</summary>
[Collection("Game")]
public class OnlineTests
{
	/// <summary>Runs the start program with --online in its own process (this process's scene is offline), gives it the commands and returns what it printed.</summary>
	static string RunOnline(string data, string commands, string fbUserId = null)
	{
		var start = new ProcessStartInfo("dotnet", "\"" + Path.Combine(AppContext.BaseDirectory, "Start.dll") + "\" --online --data \"" + data + "\"")
		{
			RedirectStandardInput = true,
			RedirectStandardOutput = true,
			UseShellExecute = false
		};
		if (fbUserId != null)
			start.Environment["FB_USER_ID"] = fbUserId; // the Facebook stand-in's signed-in user
		using (var process = Process.Start(start))
		{
			process.StandardInput.Write(commands);
			process.StandardInput.Close();
			var output = process.StandardOutput.ReadToEnd();
			process.WaitForExit();
			return output;
		}
	}

	/// <summary>A data folder holding the given PlayerPrefs and game-server store (JSON; null: none).</summary>
	static string Data(string prefs, string store)
	{
		var data = Path.Combine(Path.GetTempPath(), "online-" + Guid.NewGuid().ToString("N"));
		Directory.CreateDirectory(data);
		if (prefs != null)
			File.WriteAllText(Path.Combine(data, "PlayerPrefs.json"), prefs);
		if (store != null)
			File.WriteAllText(Path.Combine(data, "gameserver.json"), store);
		return data;
	}

	static void Write(Stream stream, NetMessage message)
	{
		var bytes = Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(message, NetMessage.jsonSettings));
		stream.Write(BitConverter.GetBytes(bytes.Length), 0, 4);
		stream.Write(bytes, 0, bytes.Length);
	}

	static NetMessage Read(Stream stream)
	{
		var reader = new BinaryReader(stream);
		return JsonConvert.DeserializeObject<NetMessage>(Encoding.UTF8.GetString(reader.ReadBytes(reader.ReadInt32())), NetMessage.jsonSettings);
	}

	[Fact]
	public void LoginGetsASessionAndTheNextStartLogsInWithIt()
	{
		var data = Data(null, null);
		var first = RunOnline(data, "wait 4\nclick Test/PopupController/windowsNode/LoginSelector/DeviceId\nwait 5\nquit\n");

		// A new device has no account on the server: its save check says so, the login selector waits, the player picks
		// the device; two pings mean the first one got its Ok.
		Assert.Contains("[game server] CheckSave", first);
		Assert.Contains("Current Popup: LoginSelector", first);
		Assert.Contains("[game server] LoginMessageDevice", first);
		Assert.True(first.Split('\n').Count(l => l.StartsWith("[game server] PingMessage")) >= 2, first);
		var store = JObject.Parse(File.ReadAllText(Path.Combine(data, "gameserver.json")));
		var session = ((JProperty)store["sessions"].First).Name;
		var prefs = JObject.Parse(File.ReadAllText(Path.Combine(data, "PlayerPrefs.json")));
		Assert.Equal(session, (string)prefs["sessionId"]);
		Assert.Equal("DeviceId", (string)prefs["LastLoginType"]);

		// The server keeps a body for the account (here the first run's save with 777 acorns put in its store file):
		// the next start checks the saved session, logs in with it and plays on with that body.
		var body = JObject.Parse(File.ReadAllText(Path.Combine(data, "bearView.dat")));
		body["acorn"]["value"] = 777;
		store["bodies"][(string)store["sessions"][session]] = body.ToString(Formatting.None);
		File.WriteAllText(Path.Combine(data, "gameserver.json"), store.ToString());
		var second = RunOnline(data, "wait 2\nquit\n");
		Assert.Contains("[game server] CheckSession", second);
		Assert.Contains("[game server] LoginMessageSession", second);
		Assert.Equal(777, (int)JObject.Parse(File.ReadAllText(Path.Combine(data, "bearView.dat")))["acorn"]["value"]);
	}

	[Fact]
	public void FailedSignInsLeaveTheSelectorUsable()
	{
		// No local user is set in the sign-in stand-ins: each answers "failed" on a later frame, as after a sign-in page.
		var output = RunOnline(Data(null, null), "wait 4\nclick Test/PopupController/windowsNode/LoginSelector/Fb\nwait 1\n"
			+ "click Test/PopupController/windowsNode/LoginSelector/Google\nwait 1\nclick Test/PopupController/windowsNode/LoginSelector/Odnoklasniki\nwait 1\n"
			+ "click Test/PopupController/windowsNode/LoginSelector/DeviceId\nwait 3\nquit\n");
		Assert.Contains("[Facebook] login cancelled", output);
		Assert.Contains("ok: auth fail", output);
		Assert.DoesNotContain("not interactable", output);
		Assert.Contains("[game server] LoginMessageDevice", output);
	}

	[Fact]
	public void SettingsLinksTheAccountToFacebook()
	{
		var account = "uniq_" + SystemInfo.deviceUniqueIdentifier;
		var data = Data("{\"sessionId\":\"s-dev\"}", "{\"bodies\":{\"" + account + "\":\"\"},\"sessions\":{\"s-dev\":\"" + account + "\"}}");
		RunOnline(data, "wait 2\nquit\n"); // the new account's body, put in the store past the first level (the menu is up)
		var store = JObject.Parse(File.ReadAllText(Path.Combine(data, "gameserver.json")));
		store["bodies"][account] = BattleJobTests.PastTheFirstLevel(JObject.Parse(File.ReadAllText(Path.Combine(data, "bearView.dat")))).ToString(Formatting.None);
		File.WriteAllText(Path.Combine(data, "gameserver.json"), store.ToString());
		var output = RunOnline(data, "wait 4\nclick Test/MainMenu/ui/settings\nwait 1\nclick Test/PopupController/windowsNode/Settings/Fb\nwait 3\nquit\n", "555");

		Assert.Contains("[game server] LinkMessage", output);
		Assert.Equal(account, (string)JObject.Parse(File.ReadAllText(Path.Combine(data, "gameserver.json")))["links"]["fb_555"]);
		Assert.Equal("fb_555", (string)JObject.Parse(File.ReadAllText(Path.Combine(data, "bearView.dat")))["linkedSocial"]["value"]);
	}

	[Fact]
	public void SavedOkSessionLogsInThroughTheOkConnector()
	{
		var data = Data("{\"sessionId\":\"s-ok\"}", "{\"bodies\":{\"ok_7\":\"\"},\"sessions\":{\"s-ok\":\"ok_7\"}}");
		var output = RunOnline(data, "wait 3\nquit\n");

		Assert.Contains("[game server] CheckSession", output);
		Assert.Contains("[game server] LoginMessageSession", output);
		Assert.Equal("Ok", (string)JObject.Parse(File.ReadAllText(Path.Combine(data, "PlayerPrefs.json")))["LastLoginType"]);
	}

	[Fact]
	public void FailedVkSignInFallsBackToTheDeviceSave()
	{
		// The last login was VK, the server knows no VK save of this player, but it has the device's.
		var data = Data("{\"LastLoginType\":\"Vk\"}", "{\"bodies\":{\"uniq_" + SystemInfo.deviceUniqueIdentifier + "\":\"\"}}");
		var output = RunOnline(data, "wait 4\nquit\n");

		Assert.Contains("[game server] LoginMessageDevice", output);
		Assert.DoesNotContain("LoginSelector", output);
	}

	/// <summary>The client closing its own socket (as taking a social save does) ends the pending receive aborted: no drop, so the next connection stays.</summary>
	[Fact]
	public void OwnCloseReconnectsOnce()
	{
		MainScene.Prepare(Path.Combine(Path.GetTempPath(), "online-" + Guid.NewGuid().ToString("N")));
		var server = new GameServer(Path.Combine(Path.GetTempPath(), "server-" + Guid.NewGuid().ToString("N") + ".json"));
		PrimalBody.remoteUrl = "127.0.0.1";
		PrimalBody.port = server.Port;
		var scene = ServerController.instance;
		var client = new GameObject("transport").AddComponent<ServerController>();
		ServerController.instance = scene; // the scene's own controller stays the game's
		try
		{
			client.StartCoroutine("TcpTransport");
			Program.Run(1f);
			Assert.True(ServerController.Connected.value);
			var connects = 0;
			using (ServerController.Connected.ListenUpdates(up => connects += up ? 1 : 0))
			{
				client.ApplySocialSave(new DeviceConnector());
				Program.Run(4f);
			}
			Assert.Equal(1, connects);
			Assert.True(ServerController.Connected.value);
		}
		finally
		{
			UnityEngine.Object.Destroy(client.gameObject);
		}
	}

	/// <summary>A connect that fails as it starts (here an IPv6 address for the IPv4 socket) waits before the next try instead of spinning.</summary>
	[Fact]
	public void ConnectThatFailsAtOnceWaitsBeforeRetrying()
	{
		MainScene.Prepare(Path.Combine(Path.GetTempPath(), "online-" + Guid.NewGuid().ToString("N")));
		var url = PrimalBody.remoteUrl;
		PrimalBody.remoteUrl = "::1";
		var scene = ServerController.instance;
		var client = new GameObject("transport").AddComponent<ServerController>();
		ServerController.instance = scene;
		try
		{
			var start = System.Threading.Tasks.Task.Run(() => client.StartCoroutine("TcpTransport"));
			Assert.True(start.Wait(TimeSpan.FromSeconds(10)));
			Program.Run(1f);
			Assert.False(ServerController.Connected.value);
		}
		finally
		{
			UnityEngine.Object.Destroy(client.gameObject);
			PrimalBody.remoteUrl = url;
		}
	}

	[Fact]
	public void LinkAnswersFromTheStore()
	{
		var file = Path.Combine(Data(null, null), "gameserver.json");
		var other = new JObject { ["level"] = new JObject { ["value"] = 4 }, ["nick"] = new JObject { ["value"] = "Bear" } };
		File.WriteAllText(file, new JObject
		{
			["bodies"] = new JObject { ["uniq_a"] = "", ["vk_5"] = other.ToString(Formatting.None) },
			["lastActivity"] = new JObject { ["vk_5"] = "2024-05-01T10:00:00Z" }
		}.ToString());
		var server = new GameServer(file);
		using (var client = new TcpClient("127.0.0.1", server.Port))
		{
			var stream = client.GetStream();
			Write(stream, new LoginMessageDevice { id = "a" });
			Assert.IsType<LoginResponse>(Read(stream));
			Func<LoginMessage, bool, LinkResponse> link = (verifier, force) =>
			{
				Write(stream, new LinkMessage { verifier = verifier, force = force });
				Assert.IsType<Ok>(Read(stream));
				return Assert.IsType<LinkResponse>(Read(stream));
			};

			// The VK id is another account's: its level, name and last activity come back, and nothing is linked.
			var exist = link(new LoginMessageVk { id = "5" }, false);
			Assert.Equal(LinkResult.AlreadyExist, exist.linkResult);
			Assert.Equal(4, exist.alreadyExistLevel);
			Assert.Equal("Bear", exist.alreadyExistName);
			Assert.Equal("2024-05-01 10:00", exist.lastActivity);
			// Forced, it moves to this account; asked again, it is this account's. A free id is linked at once.
			Assert.Equal(LinkResult.Success, link(new LoginMessageVk { id = "5" }, true).linkResult);
			Assert.Equal(LinkResult.AlreadyLinked, link(new LoginMessageVk { id = "5" }, false).linkResult);
			Assert.Equal(LinkResult.Success, link(new LoginMessageOk { token = "standin-ok-token-9" }, false).linkResult);
		}
		Assert.Equal("uniq_a", (string)JObject.Parse(File.ReadAllText(file))["links"]["ok_9"]);
	}

	[Fact]
	public void PurchaseIsAnsweredUnpaidUnlessSetPaid()
	{
		var server = new GameServer(Path.Combine(Path.GetTempPath(), "server-" + Guid.NewGuid().ToString("N") + ".json"));
		using (var client = new TcpClient("127.0.0.1", server.Port))
		{
			var stream = client.GetStream();
			Func<NetMessage> read = () => Read(stream);
			Action buy = () => Write(stream, new PurchaseMessage { itemId = "gem_pack_1", receipt = "r1" });

			buy();
			Assert.IsType<Ok>(read());
			var unpaid = Assert.IsType<PurchaseResponse>(read());
			Assert.Equal(PurchaseResult.NotChecked, unpaid.purchaseResult);
			Assert.Equal("gem_pack_1", unpaid.itemId);
			Assert.Equal("r1", unpaid.receipt);

			server.SetPaid("gem_pack_1");
			buy();
			Assert.IsType<Ok>(read());
			Assert.Equal(PurchaseResult.Checked, Assert.IsType<PurchaseResponse>(read()).purchaseResult);
		}
	}
}
