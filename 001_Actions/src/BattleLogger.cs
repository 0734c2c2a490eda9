/// <summary>
/// Keeps every logged line in a buffer and echoes it through Logger.Say. GetLog returns the
/// buffered text and, by default, clears it, so each call returns only the text logged since the
/// last clear.
/// </summary>
public class BattleLogger : Organism<InstanceController, PrimalBody>
	{
	private System.Text.StringBuilder log = new System.Text.StringBuilder ();
	public void Clear ()
		{
		log = new System.Text.StringBuilder ();
		}

	public void LogFormat (string format, params object [] parameters)
		{
		var toSay = string.Format (format, parameters);
		log.AppendLine (toSay);
		Logger.Say (toSay);
		}

	/// <summary>
	/// A silent line is still stored in the buffer; only the echo to Logger.Say is skipped.
	/// </summary>
	public void Log (string resultString, bool silent = false)
		{
		log.AppendLine (resultString);
		if (!silent)
			{
			Logger.Say (resultString);
			}
		}

	public string GetLog (bool clear = true)
		{
		var result = log.ToString ();
		if (clear)
			{
			Clear ();
			}
		return result;
		}

	}
