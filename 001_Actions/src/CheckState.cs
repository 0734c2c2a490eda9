/*
 * Defines a state-check message that is dropped on reconnect, an exception type with no members,
 * and a response message with no fields.
 */
using System;

public class CheckState : NetMessage
{
	public bool send;
	public string state;

	public override bool DeleteOnReconnect()
	{
		return true;
	}
}

public class CheckStateException : Exception
{
}

public class CheckStateResponse : NetMessage
{
}
