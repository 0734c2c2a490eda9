/*
 * Holds a social account's id and login type, with optional age, gender and friend count
 * defaulting to 0, none and 0. Only Id can change after construction.
 */
using System;

public class SocialProfile
{
	public string Id;

	public readonly LoginType Type;

	public readonly int Age;

	public readonly Gender Gender;

	public readonly int FriendCount;

	public SocialProfile(string id, LoginType type, int age = 0, Gender gender = global::Gender.none, int friendCount = 0)
	{
		this.Id = id;
		this.Type = type;
		this.Age = age;
		this.Gender = gender;
		this.FriendCount = friendCount;
	}
}
