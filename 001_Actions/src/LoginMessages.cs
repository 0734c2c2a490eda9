/*
 * Groups login and connection types. These are the base LoginMessage with credentials, local time
 * and bundled messages, an empty session variant, a disconnect request and exception, verification
 * and login responses, and a disposable TimeWatcher that logs elapsed time.
 */
using System;
using System.Diagnostics;

public class LoginMessageSession : LoginMessage
{
}

public class LoginMessage : NetMessage
{
	public string id;

	public string token;
	public DateTime localDateTime;

	public NetMessage[] messages;

	public override bool DeleteOnReconnect()
	{
		return true;
	}

	public override bool IncreaseCounter()
	{
		return false;
	}
}

/// <summary>
/// Meant for a using block: timing starts in the constructor, and Dispose logs the average per
/// iteration. With times 4 and 100 ms elapsed it logs 25 ms; ticks are divided as integers.
/// </summary>
public class TimeWatcher : IDisposable
{
	private readonly string _text;

	private Stopwatch _stopwatch;

	private Int32 _times = 1;

	public TimeWatcher(string text, Int32 times = 1)
	{
		_text = text;
		_stopwatch = new Stopwatch();
		_stopwatch.Start();
		_times = times;
	}

	public void Dispose()
	{
		_stopwatch.Stop();
		Logger.Say(_text + " took " + ((Double)_stopwatch.ElapsedMilliseconds) / ((Double)_times) + " ms " + _stopwatch.ElapsedTicks / _times);
	}
}

public class DisconnectAnotherClients : NetMessage
{
	public string UserId;
	public string ConnectionId;
}

public class DisconnectException : Exception
{
	public DisconnectException() : base("disconnect")
	{
	}

	public bool anotherDeviceLogin;
}

public class VerifyResponse
{
	public string dbId = null;
	public StartGameError error;

	/// <summary>
	/// The second parameter is stored as error whatever its value.
	/// </summary>
	public VerifyResponse(string v, StartGameError noError)
	{
		this.dbId = v;
		this.error = noError;
	}
}

public class LoginResponse : NetMessage
{
	public StartGameError error = StartGameError.NoError;
	public string pb = null;
	public TimeSpan serverTimeSpan;
	public string dbId;
	public bool isNewId;
	public string sessionId;

	public LoginResponse()
	{
	}

	public LoginResponse(StartGameError verifyResultError, String primalBody = "", String dbId = "")
	{
		this.error = verifyResultError;
		this.pb = primalBody;
		this.dbId = dbId;
	}
}
