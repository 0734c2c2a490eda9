/*
 * Client-executed message that logs its text and stack trace, stores showAnotherClientDlg in
 * anotherClientAuth, and then throws ForceDisconnectException.
 */
using System;

public class ForceDisconnect : NetMessage
{
	public string message;
	public string stackTrace;
	public bool showAnotherClientDlg;

	public override void ExecuteAutoAtClient()
	{
		Logger.Say("force disconnect " + message + " " + stackTrace);

		// This must come before the throw, which ends the method.
		GameController.instance.anotherClientAuth.value = showAnotherClientDlg;

		throw new ForceDisconnectException(message);
	}
}

public class ForceDisconnectException : Exception
{
	public ForceDisconnectException(String message)
	{
	}
}
