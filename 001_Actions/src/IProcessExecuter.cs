using UnityEngine;

public interface IProcessExecuter
{
    /// <summary>
    /// Returns a handle that can stop the process or report it finished.
    /// </summary>
    IProcessExecution Execute(IProcess proc);
}
