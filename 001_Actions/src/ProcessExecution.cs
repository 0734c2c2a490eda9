/*
 * Execution handle for a process that has already ended: Stop does nothing and finished is true.
 */
using UnityEngine;
using UniRx;



//process, already terminated
public class EndedExecution : IProcessExecution
{
    public void Stop() {}
    public bool finished => true;
}
