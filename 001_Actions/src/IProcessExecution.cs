/// <summary>
/// Declares a running process handle that can be stopped and reports whether it finished.
/// </summary>
public interface IProcessExecution
{
	void Stop();
	bool finished { get; }
}
