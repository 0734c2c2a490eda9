using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using UnityEngine;

/// <summary>
/// A social network user: the signed-in profile or a friend. The VK fields keep VK's names.
/// </summary>
public class SocialUser
{
	public long id;
	public string userId;
	public string userName;
	public string first_name;
	public string last_name;
	public string bdate;
	public int sex;
	public int common_count;
	public string photo_100;

	/// <summary>
	/// The downloaded picture, once it arrives.
	/// </summary>
	[JsonIgnore]
	public Cell<Sprite> sprite = new Cell<Sprite>();

	[JsonIgnore]
	public Cell<Sprite> photo
	{
		get { return sprite; }
	}

	/// <summary>
	/// Reads one user object of a VK API answer (a JSON dictionary); missing fields stay default.
	/// </summary>
	public static SocialUser DeserializeVk(object data)
	{
		var dict = (Dictionary<string, object>) data;
		Func<string, object> field = key => dict.ContainsKey(key) ? dict[key] : null;
		return new SocialUser
		{
			id = Convert.ToInt64(field("id")),
			first_name = (string) field("first_name"),
			last_name = (string) field("last_name"),
			bdate = (string) field("bdate"),
			sex = Convert.ToInt32(field("sex")),
			common_count = Convert.ToInt32(field("common_count")),
			photo_100 = (string) field("photo_100")
		};
	}
}
