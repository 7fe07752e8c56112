using System;
using System.Threading;
using System.Collections.Generic;
using System.Reflection;

namespace Swap_Configuration.AISG
{
    //This is thread pool class, we have only one thread to process tasks.
   public class AISGThreadPool : IDisposable
    {
        private Thread _worker;
        private static AISGThreadPool _sharedInstance = new AISGThreadPool();
        
        // wait handle
        private EventWaitHandle _whandle = new AutoResetEvent(false);

        //task queue and lock
        private readonly object _taskQLocker = new object();
        private Queue<AISGTask> task_q = new Queue<AISGTask>();
        private bool _exitThread = false;
        private readonly object _locker = new object(); 

        public static AISGThreadPool getSharedAISGThreadPool()
        {
            return _sharedInstance;
        }

        public AISGThreadPool()
        {
            task_q = new Queue<AISGTask>();
            _exitThread = false;

            _worker = new Thread(new ParameterizedThreadStart(DoWork));
            _worker.IsBackground = true;  // background : processing happens in backround thread.
            _worker.Start();
        }

        public void EnqueueTask(AISGTask task)
        {
            lock (_taskQLocker)
            {
                task_q.Enqueue(task);
            }

            // signal to start running below
            _whandle.Set();
        }

        public void ExitThread()
        {
            lock (_locker)
            {
                _exitThread = true;
            }
        }        

        /// <summary>
        /// Sets the flag, wakes the worker and joins it; a task in progress finishes first.
        /// </summary>
        public void Dispose()
        {
            ExitThread();
            _whandle.Set();  // wake the worker so it can see the exit flag
            _worker.Join();            
            _whandle.Close();
        }

        public void DoWork(Object obj)
        {

            while (true)
            {
                AISGTask task = null;

                //deque task from the task queue
                lock (_taskQLocker)
                {
                    if (task_q.Count > 0)
                    {
                        task = task_q.Dequeue();
                    }
                }

                // Checked after dequeuing, so tasks still queued at exit are dropped unrun.
                if (_exitThread)
                    return;

                if (task != null)
                {
                    // Poller tasks are matched by type name and call the shared poller directly;
                    // they have no result and raise no completion event.
                    if (task.ClassName != null && task.ClassName.ToString()== "Swap_Configuration.AISG.AISGPoller")
                    {
                        AISGPoller.getSharedInstance().poll(null);
                        continue;
                    }

                    //run the test case and output the test result
                    AISGTask.ScriptTaskEventArgs e = new AISGTask.ScriptTaskEventArgs();
                    // The named method must be public static, take a single List<object> and
                    // return Global.TestResult, or the task completes with a failed result.
                    try
                    {
                        e.TestResults = (Global.TestResult)task.ClassName.InvokeMember(
                            task.MethodName,
                            BindingFlags.Static | BindingFlags.Public | BindingFlags.InvokeMethod,
                            null,
                            null,
                            new Object[] { task.Args }
                            );
                    }
                    catch (Exception ex)
                    {
                        e.TestResults = new Global.TestResult(Global.TestResult.enumTestStatus.Fail, ex.Message);
                    }
                    task.taskCompletedEventCallBack(e);
                }
                else
                {
                    // AutoResetEvent: one Set per enqueue, and the loop drains the queue before
                    // waiting, so a signal sent while busy is not lost.
                    _whandle.WaitOne();  // No more tasks - wait for a signal
                }
            }
        }        
        
    }
}
