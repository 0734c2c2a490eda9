// A plain stand-in of the game's TCP server on 127.0.0.1: length-prefixed JSON frames, answers what the client waits for, keeps each account's body in a file.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace StandIns
{
	/// <summary>
	/// Speaks the client's protocol on the JSON level (messages are game types, named "Type, Assembly-CSharp" in "$type").
	/// It does not run the game's rules: an account keeps the body it was given (a new one is "" until a test's SetBody),
	/// since the client sends only single changes (SyncMessages and the like), never its whole body.
	/// </summary>
	public class GameServer
	{
		const string Game = ", Assembly-CSharp";

		class Store
		{
			public Dictionary<string, string> bodies = new Dictionary<string, string>();
			public Dictionary<string, string> sessions = new Dictionary<string, string>();
			public Dictionary<string, string> links = new Dictionary<string, string>();
			/// <summary>Messages for an account (NetMessage JSON with "$type", e.g. "SyncResources, Assembly-CSharp"), sent to it once at its next login.</summary>
			public Dictionary<string, List<JObject>> messages = new Dictionary<string, List<JObject>>();
			public Dictionary<string, DateTime> lastActivity = new Dictionary<string, DateTime>();
		}

		readonly TcpListener listener;
		readonly string storeFile;
		readonly Store store;
		readonly List<string> paid = new List<string>();

		/// <summary>The type names of the messages received, in arrival order.</summary>
		public readonly List<string> received = new List<string>();

		public GameServer(string storeFile, int port = 0)
		{
			this.storeFile = storeFile;
			store = File.Exists(storeFile) ? JsonConvert.DeserializeObject<Store>(File.ReadAllText(storeFile)) : new Store();
			listener = new TcpListener(IPAddress.Loopback, port);
			listener.Start();
			new Thread(Serve) { IsBackground = true, Name = "game server" }.Start();
		}

		public int Port => ((IPEndPoint)listener.LocalEndpoint).Port;

		/// <summary>The next purchase of this product is answered Checked (paid); every other one NotChecked.</summary>
		public void SetPaid(string itemId)
		{
			lock (store)
				paid.Add(itemId);
		}

		/// <summary>Sets the body (PrimalBody JSON) the account's next login gets, e.g. "uniq_" + device id.</summary>
		public void SetBody(string dbId, string pb)
		{
			lock (store)
			{
				store.bodies[dbId] = pb;
				Save();
			}
		}

		void Save()
		{
			File.WriteAllText(storeFile, JsonConvert.SerializeObject(store, Formatting.Indented));
		}

		void Serve()
		{
			while (true)
			{
				var client = listener.AcceptTcpClient();
				new Thread(() => Talk(client)) { IsBackground = true, Name = "game server client" }.Start();
			}
		}

		void Talk(TcpClient client)
		{
			string dbId = null;
			var pushes = new List<JObject>();
			try
			{
				using (client)
				using (var stream = client.GetStream())
				{
					var reader = new BinaryReader(stream);
					while (true)
					{
						var message = JObject.Parse(Encoding.UTF8.GetString(reader.ReadBytes(reader.ReadInt32())));
						var type = ((string)message["$type"]).Split(',')[0];
						lock (store)
							received.Add(type);
						Console.WriteLine("[game server] " + type);
						var replies = Answer(type, message, ref dbId, pushes).ToList();
						if (!type.StartsWith("LoginMessage")) // held messages follow the answer to the first message after the login, once the client has applied its body
						{
							foreach (var push in pushes)
								Console.WriteLine("[game server] sends held " + push["$type"]);
							replies.AddRange(pushes);
							pushes.Clear();
						}
						foreach (var reply in replies)
						{
							var bytes = Encoding.UTF8.GetBytes(reply.ToString(Formatting.None));
							stream.Write(BitConverter.GetBytes(bytes.Length), 0, 4);
							stream.Write(bytes, 0, bytes.Length);
						}
					}
				}
			}
			catch (Exception e)
			{
				Console.WriteLine("[game server] client left: " + e.Message);
			}
		}

		static JObject Reply(string type, object fields = null)
		{
			var reply = new JObject { ["$type"] = type + Game };
			if (fields != null)
				reply.Merge(JObject.FromObject(fields));
			return reply;
		}

		IEnumerable<JObject> Answer(string type, JObject message, ref string dbId, List<JObject> pushes)
		{
			lock (store)
			{
				if (dbId != null)
				{
					store.lastActivity[dbId] = DateTime.UtcNow;
					Save();
				}
				if (type == "CheckSession")
				{
					string linked;
					var success = store.sessions.TryGetValue((string)message["sessionId"] ?? "", out linked);
					return new[] { Reply("CheckSessionResponse", new { success, linkedId = linked ?? "" }) };
				}
				if (type == "CheckSave")
					return new[] { Reply("CheckSaveResponse", new { exist = store.bodies.ContainsKey(Linked((string)message["dbId"] ?? "")) }) };
				if (type.StartsWith("LoginMessage"))
				{
					dbId = AccountOf(type, message);
					bool isNewId = !store.bodies.ContainsKey(dbId);
					if (isNewId)
						store.bodies[dbId] = "";
					var account = dbId;
					var sessionId = store.sessions.FirstOrDefault(s => s.Value == account).Key ?? "s" + Guid.NewGuid().ToString("N");
					store.sessions[sessionId] = dbId;
					store.lastActivity[dbId] = DateTime.UtcNow;
					List<JObject> held;
					if (store.messages.TryGetValue(dbId, out held))
						pushes.AddRange(held);
					store.messages.Remove(dbId);
					Save();
					return new[] { Reply("LoginResponse", new { error = 0, pb = store.bodies[dbId], serverTimeSpan = "00:00:00", dbId, isNewId, sessionId }) };
				}
				var ok = Reply("Ok");
				if (type == "CheckState")
					return new[] { ok, Reply("CheckStateResponse") };
				if (type == "PurchaseMessage")
				{
					var itemId = (string)message["itemId"];
					var purchaseResult = paid.Remove(itemId) ? 1 : 0;
					return new[] { ok, Reply("PurchaseResponse", new { purchaseResult, itemId, receipt = (string)message["receipt"], purchaseToken = (string)message["purchaseToken"] }) };
				}
				if (type == "LinkMessage")
				{
					var social = SocialKey(((string)message["verifier"]["$type"]).Split(',')[0], (JObject)message["verifier"]);
					var owner = Linked(social);
					if (owner == dbId)
						return new[] { ok, Reply("LinkResponse", new { linkResult = 3 }) }; // AlreadyLinked
					if (store.bodies.ContainsKey(owner) && !(bool)message["force"])
					{
						var body = store.bodies[owner] == "" ? new JObject() : JObject.Parse(store.bodies[owner]);
						DateTime last;
						return new[] { ok, Reply("LinkResponse", new
						{
							linkResult = 2, // AlreadyExist
							alreadyExistLevel = (int?)body["level"]?["value"] ?? 0,
							alreadyExistName = (string)body["nick"]?["value"] ?? "",
							lastActivity = store.lastActivity.TryGetValue(owner, out last) ? last.ToString("yyyy-MM-dd HH:mm") : ""
						}) };
					}
					store.links[social] = dbId;
					Save();
					return new[] { ok, Reply("LinkResponse", new { linkResult = 0 }) }; // Success
				}
				return new[] { ok };
			}
		}

		/// <summary>The account a login names: a session's account, or its social id through a link if one was made.</summary>
		string AccountOf(string type, JObject login)
		{
			string account;
			if (type == "LoginMessageSession" && store.sessions.TryGetValue((string)login["id"] ?? "", out account))
				return account;
			return Linked(SocialKey(type, login));
		}

		/// <summary>The account a social id was linked to, or the id itself (an account of its own).</summary>
		string Linked(string social)
		{
			string linked;
			return store.links.TryGetValue(social, out linked) ? linked : social;
		}

		/// <summary>The social prefix and the user id of a login ("uniq_...", "vk_...").
		/// Without an id the token stands for the user: the sign-in stand-ins' tokens ("standin-fb-token-42", "standin-gp-authcode-42-3") carry the user id, as the real network would tell the server.</summary>
		static string SocialKey(string type, JObject login)
		{
			var id = (string)login["id"];
			var prefix = type == "LoginMessageDevice" ? "uniq" : type.Substring("LoginMessage".Length).ToLowerInvariant();
			if (string.IsNullOrEmpty(id))
			{
				var token = (string)login["token"] ?? "";
				var user = Regex.Match(token, "^standin-[a-z]+-[a-z]+-([^-]+)");
				id = user.Success ? user.Groups[1].Value : token;
			}
			return prefix + "_" + id;
		}
	}
}
