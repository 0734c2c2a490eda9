// Stand-in for the JWT library: the old static JsonWebToken.Decode (payload of a compact token as JSON; HS256 signature checked on request).
using System;
using System.Security.Cryptography;
using System.Text;

namespace JWT
{
	public class SignatureVerificationException : Exception
	{
		public SignatureVerificationException(string message) : base(message) { }
	}

	public static class JsonWebToken
	{
		public static string Decode(string token, string key, bool verify = true)
		{
			var parts = token.Split('.');
			if (parts.Length != 3) throw new ArgumentException("Token must consist of 3 delimited by dot parts");
			var payload = Encoding.UTF8.GetString(Base64UrlDecode(parts[1]));
			if (verify)
			{
				var header = Newtonsoft.Json.Linq.JObject.Parse(Encoding.UTF8.GetString(Base64UrlDecode(parts[0])));
				// Only HS256 tokens pass verification here; the library also verifies tokens
				// signed with HS384 and HS512.
				if ((string)header["alg"] != "HS256") throw new SignatureVerificationException("Unsupported algorithm: " + header["alg"]);
				byte[] signature;
				using (var hmac = new HMACSHA256(Encoding.UTF8.GetBytes(key)))
					signature = hmac.ComputeHash(Encoding.UTF8.GetBytes(parts[0] + "." + parts[1]));
				if (!CryptographicOperations.FixedTimeEquals(signature, Base64UrlDecode(parts[2])))
					throw new SignatureVerificationException("Invalid signature");
			}
			return payload;
		}

		static byte[] Base64UrlDecode(string input)
		{
			var s = input.Replace('-', '+').Replace('_', '/');
			switch (s.Length % 4)
			{
				case 2: s += "=="; break;
				case 3: s += "="; break;
			}
			return Convert.FromBase64String(s);
		}
	}
}
