/// <summary>
/// Wait wraps an execution handle as an IProcess that finishes with it but never ticks it, so a
/// coroutine can yield it to wait.
/// </summary>
public static class CoroExtensions {
	public static IProcess Wait(this IProcessExecution exec) {
		return new ExecutionWait(exec);
	}

	private class ExecutionWait : IProcess {
		IProcessExecution exec;
		public ExecutionWait(IProcessExecution exec_) {
			exec = exec_;
		}
		public bool finished { get {
			return exec.finished;
		}}
		public void Tick(double dt) {
		}
		public void Dispose() {

		}
	}
}
