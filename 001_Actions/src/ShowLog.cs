/*
 * Client-executed message that writes the server and client logs to temp files and opens them in
 * the Visual Studio devenv diff view.
 */
using System.IO;
using System.Diagnostics;

public class ShowLog : NetMessage
{
	public string serverLog;
	public string clientLog;
	public string prefix;

	public override bool IncreaseCounter()
	{
		return false;
	}

	public override void ExecuteAutoAtClient()
	{
		var tmpPath = Path.GetTempPath();
		// The prefix is appended to the file names, so different prefixes keep separate file
		// pairs.
		var serverPath = tmpPath + "server" + prefix;
		var clientPath = tmpPath + "client" + prefix;

		File.WriteAllText(serverPath, serverLog);
		File.WriteAllText(clientPath, clientLog);
		Process.Start(@"C:\Program Files (x86)\Microsoft Visual Studio\2017\Community\Common7\IDE\devenv.exe", string.Format("/Diff \"{0}\" \"{1}\"", serverPath, clientPath));
	}
}
