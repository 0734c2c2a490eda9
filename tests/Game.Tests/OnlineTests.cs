using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using StandIns;
using Xunit;

/// <summary>The online jobs through the game-server stand-in.</summary>
[Collection("Game")]
public class OnlineTests
{
	/// <summary>Runs the start program with --online in its own process (this process's scene is offline), gives it the commands and returns what it printed.</summary>
	static string RunOnline(string data, string commands)
	{
		var start = new ProcessStartInfo("dotnet", "\"" + Path.Combine(AppContext.BaseDirectory, "Start.dll") + "\" --online --data \"" + data + "\"")
		{
			RedirectStandardInput = true,
			RedirectStandardOutput = true,
			UseShellExecute = false
		};
		using (var process = Process.Start(start))
		{
			process.StandardInput.Write(commands);
			process.StandardInput.Close();
			var output = process.StandardOutput.ReadToEnd();
			process.WaitForExit();
			return output;
		}
	}

	[Fact]
	public void LoginGetsASessionAndTheNextStartLogsInWithIt()
	{
		var data = Path.Combine(Path.GetTempPath(), "online-" + Guid.NewGuid().ToString("N"));
		var first = RunOnline(data, "wait 7\nquit\n");

		// A new device account: CheckSave, then the device login; two pings mean the first one got its Ok.
		Assert.Contains("[game server] CheckSave", first);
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
	public void PurchaseIsAnsweredUnpaidUnlessSetPaid()
	{
		var server = new GameServer(Path.Combine(Path.GetTempPath(), "server-" + Guid.NewGuid().ToString("N") + ".json"));
		using (var client = new TcpClient("127.0.0.1", server.Port))
		{
			var stream = client.GetStream();
			Func<NetMessage> read = () =>
			{
				var reader = new BinaryReader(stream);
				return JsonConvert.DeserializeObject<NetMessage>(Encoding.UTF8.GetString(reader.ReadBytes(reader.ReadInt32())), NetMessage.jsonSettings);
			};
			Action buy = () =>
			{
				var bytes = Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(new PurchaseMessage { itemId = "gem_pack_1", receipt = "r1" }, NetMessage.jsonSettings));
				stream.Write(BitConverter.GetBytes(bytes.Length), 0, 4);
				stream.Write(bytes, 0, bytes.Length);
			};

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
