// Stand-in for the VK Unity plugin: MiniJSON.Json, JSON text to and from Dictionary<string, object> / List<object> / string / long / double / bool.
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace com.playGenesis.VkUnityPlugin.MiniJSON
{
	public static class Json
	{
		// Returns null for text that is not JSON.
		public static object Deserialize(string json)
		{
			if (json == null) return null;
			try
			{
				return Convert(JToken.ReadFrom(new JsonTextReader(new StringReader(json)) { DateParseHandling = DateParseHandling.None }));
			}
			catch (JsonReaderException)
			{
				return null;
			}
		}

		static object Convert(JToken token)
		{
			switch (token.Type)
			{
				case JTokenType.Object:
					return ((JObject)token).Properties().ToDictionary(p => p.Name, p => Convert(p.Value));
				case JTokenType.Array:
					return token.Select(Convert).ToList();
				case JTokenType.Integer:
					return token.Value<long>();
				case JTokenType.Float:
					return token.Value<double>();
				case JTokenType.Null:
				case JTokenType.Undefined:
					return null;
				case JTokenType.Boolean:
					return token.Value<bool>();
				default:
					return token.ToString();
			}
		}

		public static string Serialize(object obj) => JsonConvert.SerializeObject(obj);
	}
}
