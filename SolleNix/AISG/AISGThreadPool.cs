/*
 * Runs queued AISGTask objects one at a time on a single background worker thread, which the
 * constructor starts. EnqueueTask adds to a locked queue and signals an AutoResetEvent; DoWork
 * drains the queue and sleeps on the event whenever it is empty. Poller tasks go straight to
 * AISGPoller.poll. All other tasks are invoked by reflection and end with the task's completion
 * event, which carries either the method's TestResult or a Fail result.
 */
using System;
using System.Threading;
using System.Collections.Generic;
using SolleNix.Scripts;

/// <summary>
/// Executes the tasks in a separate thread when one is moved to the queue
/// </summary>
namespace SolleNix.AISG
{
	public class AISGThreadPool : IDisposable
	{
		private EventWaitHandle _whandle = new AutoResetEvent(false);

		private readonly object _taskQLocker = new object();
		private Queue<AISGTask> task_q = new Queue<AISGTask>();

		public readonly object _locker = new object();
		private Thread _worker;
		private bool _exitThread;

		private static AISGThreadPool _sharedInstance = new AISGThreadPool();

		public static AISGThreadPool getSharedAISGThreadPool()
		{
			return _sharedInstance;
		}

		public AISGThreadPool()
		{
			task_q = new Queue<AISGTask>();
			_exitThread = false;
			_worker = new Thread(DoWork);
			_worker.IsBackground = true;
			_worker.Start();
		}

		public void EnqueueTask(AISGTask task)
		{
			lock (_taskQLocker) {
				task_q.Enqueue(task);
			}
			// Signalling after the lock is released is enough: an AutoResetEvent stays set until
			// the worker next waits, so a task queued while the worker is busy is not missed.
			_whandle.Set();
		}

		public void ExitThread()
		{
			lock (_locker) {
				_exitThread = true;
			}
		}

		public void Dispose()
		{
			ExitThread();
			// The worker may be blocked in WaitOne; this wakes it so it sees _exitThread, letting
			// the Join return.
			_whandle.Set();
			_worker.Join();
			_whandle.Close();
		}

		public void DoWork(object obj)
		{
			while (true) {
				AISGTask task = null;
				lock (_taskQLocker) {
					if (task_q.Count > 0) {
						task = task_q.Dequeue();
					}
				}
				if (_exitThread) {
					break;
				}

				if (task != null) {
					// Matched by full type name; this path raises no completion event.
					if (task.ClassName != null && task.ClassName.ToString().Equals("SolleNix.AISG.AISGPoller")) {
						AISGPoller.getSharedInstance().poll(null);
						continue;
					}
					AISGTask.ScriptTaskEventArgs args = new AISGTask.ScriptTaskEventArgs();
					try {
						if (string.IsNullOrEmpty(task.MethodName))
							throw new Exception("Method Name is null!");
						// The target must be public and static and take one List<object>
						// parameter; its return value is cast to TestResult.
						args.TestResults = (TestResult)task.ClassName
							.InvokeMember(task.MethodName,
								System.Reflection.BindingFlags.Static
								| System.Reflection.BindingFlags.Public
								| System.Reflection.BindingFlags.InvokeMethod,
								null, null,
								new object[] { task.Args });
					} catch (Exception e) {
						// On failure the result is also merged into the result object the first
						// argument carries (SolleNix and Swap_Configuration script and download args); any other
						// argument, or none (Args null), still completes the task.
						args.TestResults = new TestResult(TestResult.enumTestStatus.Fail, e.Message);
						object arg = task.Args != null && task.Args.Count > 0 ? task.Args[0] : null;
						TestResult carried = (arg as RetVendorCommandScript.RetVendorScriptArgs)?.Result ?? (arg as SharedScript.ShareScriptArgs)?.Result
							?? (arg as SharedScript.AISG20DownloadArgs)?.Result ?? (arg as Swap_Configuration.TestTilt.SharedScript.ShareScriptArgs)?.Result
							?? (arg as Swap_Configuration.TestTilt.SharedScript.AISG20DownloadArgs)?.ReturnResult;
						carried?.UpdateResult(args.TestResults);
					}
					task.taskCompletedEventCallBack(args);
				} else {
					// better sleep a bit
					_whandle.WaitOne();
				}
			}
		}
	}
}
