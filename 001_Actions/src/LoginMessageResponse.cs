/*
 * Login reply with a success flag, an error code, a serialized body string and a server time span.
 */
using System;

public class LoginMessageResponse : NetMessage
{
	public bool success;
	public StartGameError Error;

	public string serializedBody;

	public TimeSpan serverTimeSpan;
}
