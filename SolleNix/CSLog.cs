/*
 * Runs one shared background logger. Callers push category-tagged messages onto a locked queue and
 * signal an auto-reset event; a worker thread drains the queue one message at a time into
 * System.Diagnostics.Trace and sleeps on the event while the queue is empty. Nested static
 * wrappers tag messages as AISG traffic or general output, and LogTest counts failures with
 * Interlocked. Progress drives one shared progress form that Show opens and a watcher thread
 * closes after DoneWithProgress sets a flag.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Diagnostics;
using System.Windows.Forms;
using System.Threading;


namespace SolleNix
{
    class CSLog : IDisposable
    {
        /// <summary>
        /// Created during type initialisation, so the worker thread starts the first time CSLog is
        /// used and serves every caller for the life of the process.
        /// </summary>
        static private CSLog _sharedInstance = new CSLog();

        private Thread _worker;
        /// <summary>
        /// Auto-reset means several Sets while the worker is busy collapse into one wake-up;
        /// nothing is stranded because the worker drains the queue before waiting again.
        /// </summary>
        private EventWaitHandle _whandle = new AutoResetEvent(false);
        private readonly object _msgQLocker = new object();
        private Queue<Message> log_q = new Queue<Message>();
        private bool _exitThread = false;
        private readonly object _locker = new object();

        public CSLog()
        {
            _exitThread = false;
            _worker = new Thread(DoWork);
            _worker.IsBackground = true;
            _worker.Start();
        }

        /// <summary>
        /// Trying to get singleton type implementation of this class.
        /// </summary>
        /// <returns></returns>
        public static CSLog getSharedInstance() { return _sharedInstance; }

        /// <summary>
        /// Function to broadcast trace message.
        /// </summary>
        /// <param name="msg">trace message.</param>

        public void EnqueueMessage(Message msg)
        {
            lock (_msgQLocker)
                log_q.Enqueue(msg);

            _whandle.Set();
        }

        public void ExitThread()
        {
            lock (_locker)
            {
                _exitThread = true;
            }
        }

        public void Dispose()
        {
            ExitThread();
            // Wakes the worker if it is blocked in WaitOne, so it loops round and sees the exit
            // flag.
            _whandle.Set();

            // Join waits for DoWork to return before the handle is closed, so the worker never
            // waits on a closed handle.
            _worker.Join();
            _whandle.Close();
        }

        public void DoWork(object obj)
        {
            while (true)
            {
                Message msg = null;

                lock (_msgQLocker)
                {
                    if (log_q.Count > 0)
                        msg = log_q.Dequeue();
                }


                // Checked after the dequeue, so once the flag is set the loop returns without
                // writing the message just taken or any still queued.
                if (_exitThread)
                {
                    return;
                }

                // With nothing to write, the worker blocks on the event until the next
                // EnqueueMessage or Dispose signals it.
                if (msg != null)
                {
                    // ToString("F") gives the category's member name, passed as the Trace
                    // category; Flush pushes it to the listeners at once.
                    Trace.Write(msg.text, msg.category.ToString("F"));
                    Trace.Flush();
                }
                else
                    _whandle.WaitOne();

            }
        }

        /// <summary>
        /// Polls the queue count until it reaches zero; it can return while the worker is still
        /// writing the last message it dequeued.
        /// </summary>
        public void WaitUntilLogQEmpty()
        {
            int size = 0;
            do
            {
                // The first pass sees size 0 and skips this; later passes pump Windows messages so
                // the calling UI thread keeps handling events while it waits.
                if (size > 0) Application.DoEvents();
                lock (_msgQLocker)
                    size = log_q.Count;
            } while (size > 0);
        }
        public class Message
        {
            public string text { get; set; }
            public TextboxTraceListener.Category category { get; set; }
            public Message(TextboxTraceListener.Category category, string txt)
            {
                this.text = txt;
                this.category = category;
            }
        }
        public class AISG
        {
            ///<summary>
            ///Write a message that is an AISG command or AISG response
            ///</summary>
            ///<param name="msg">Message to write</param>
            public static void WriteLine(string msg)
            {
                // Null AISG text is dropped here, whereas Output.WriteLine enqueues whatever it is
                // given.
                if (msg == null) return;

                CSLog.getSharedInstance().EnqueueMessage(new CSLog.Message(TextboxTraceListener.Category.AISG, msg));
            }
        }
        public class Output
        {
            ///<summary>
            ///Write a message with the Function Message category.
            ///</summary>
            ///<param name="msg">Message to write</param>
            public static void WriteLine(string msg)
            {
                CSLog.getSharedInstance().EnqueueMessage(new CSLog.Message(TextboxTraceListener.Category.Output, msg));
            }

            public enum CountType { Error }
            public static void WriteCount(CountType type, int count)
            {
                // WriteCount(CountType.Error, 3) logs "3 Errors"; any other value cast to
                // CountType falls to default and logs the bare number.
                switch (type)
                {
                    case CountType.Error:
                        CSLog.getSharedInstance().EnqueueMessage(new CSLog.Message(TextboxTraceListener.Category.Output, count.ToString() + " Errors"));
                        break;
                    default:
                        CSLog.getSharedInstance().EnqueueMessage(new CSLog.Message(TextboxTraceListener.Category.Output, count.ToString()));
                        break;
                }
            }

            public class LogTest
            {
                /// <summary>
                /// Errors since the last Init; Error runs on the task worker, so it is counted with
                /// Interlocked.
                /// </summary>
                private static int _errorCount = 0;

                /// <summary>
                /// Starts a new count of errors.
                /// </summary>
                public static void Init()
                {
                    Interlocked.Exchange(ref _errorCount, 0);
                }

                /// <summary>
                /// Only builds a failed TestResult and counts it; nothing is logged.
                /// </summary>
                public static TestResult Error(string msg)
                {
                    Interlocked.Increment(ref _errorCount);
                    return new TestResult(TestResult.enumTestStatus.Fail, msg);
                }

                /// <summary>
                /// Number of Error calls since the last Init.
                /// </summary>
                public static int GetErrorCount()
                {
                    // Compares with 0 and writes 0 only if the count is already 0, so this is an
                    // atomic read that never changes the value.
                    return Interlocked.CompareExchange(ref _errorCount, 0, 0);
                }

                public static void Step(string msg)
                {
                    CSLog.Output.WriteLine("Step -> " + msg);
                }
                public static void Info(string msg)
                {
                    CSLog.Output.WriteLine(msg);
                }

                public static void Warning(string msg)
                {
                    CSLog.Output.WriteLine("Warning -> " + msg);
                }

                public static void Done()
                {
                    // Blocks, while pumping UI messages, until the worker has taken every queued
                    // line.
                    CSLog.getSharedInstance().WaitUntilLogQEmpty();
                }
            }

        }
        /// <summary>
        /// All state is static, so there is one progress form and one set of click flags at a time
        /// for the whole application.
        /// </summary>
        public class Progress
        {
            private static ProgressForm progressForm = new ProgressForm();
            private static bool done = false;
            /// <summary>
            /// Set by the click handlers and cleared by Show, so a caller can poll them while its
            /// work runs.
            /// </summary>
            public static bool button1Clicked = false;
            public static bool button2Clicked = false;
            private static string onButton1ClickedMessage;
            private static string onButton2ClickedMessage;
            private static Thread thread;
            public static IList<bool> ControlEnablStatus = new List<bool>();
            public static int ConIndex = 0;

            /// <summary>
            /// Must run before Show, which reads the button's Enabled state to pick the form
            /// height; null text leaves the button hidden, and the handler is added alongside any
            /// earlier ones.
            /// </summary>
            public static void SetButton1(string buttonText, string OnButtonClickMessage, EventHandler OnClickHandler)
            {
                progressForm.button1.Visible = false;
                progressForm.button1.Enabled = false;

                if (buttonText != null)
                {
                    progressForm.button1.Text = buttonText;
                    progressForm.button1.Visible = true;
                    progressForm.button1.Enabled = true;
                }

                if (OnClickHandler != null)
                {
                    progressForm.Button1Click += OnClickHandler;
                }

                onButton1ClickedMessage = OnButtonClickMessage;
            }

            public static void SetButton2(string buttonText, string OnButtonClickMessage, EventHandler OnClickHandler)
            {
                progressForm.button2.Visible = false;
                progressForm.button2.Enabled = false;

                if (buttonText != null)
                {
                    progressForm.button2.Text = buttonText;
                    progressForm.button2.Visible = true;
                    progressForm.button2.Enabled = true;
                }

                if (OnClickHandler != null)
                {
                    progressForm.Button2Click += OnClickHandler;
                }

                onButton2ClickedMessage = OnButtonClickMessage;
            }

            private static void Button1_Clicked(object sender, EventArgs e)
            {
                progressForm.UpdateMessage(onButton1ClickedMessage);
                button1Clicked = true;
            }

            private static void Button2_Clicked(object sender, EventArgs e)
            {
                progressForm.UpdateMessage(onButton2ClickedMessage);
                button2Clicked = true;
            }

            public static void ProgressChanged(int progress)
            {
                progressForm.UpdateProgress(progress);
            }

            public static void MessageChanged(string message)
            {
                progressForm.UpdateMessage(message);
            }

            public static void DoneWithProgress()
            {
                Utils.sleep(1);
                // The watcher thread started by Show polls this flag and closes the form once it
                // turns true.
                done = true;
            }
            public static void DoneWithProgress(Control con)
            {
                ConIndex = 0;
                DoneWithProgress();
                con.Refresh();
            }

            /// <summary>
            /// Runs off the UI thread, so it checks every 10 ms and hands Close to the form's
            /// thread with BeginInvoke when InvokeRequired.
            /// </summary>
            private static void progressThread()
            {
                while (!done)
                {
                    Thread.Sleep(10);
                }

                if (progressForm.InvokeRequired)
                {
                    progressForm.BeginInvoke(new Action(progressForm.Close));
                }
                else
                {
                    progressForm.Close();
                }
            }

            public static void createNew()
            {
                if (progressForm != null)
                {
                    // Pumps messages so a Close queued by the watcher's BeginInvoke can run on
                    // this UI thread before the form is replaced.
                    while (!progressForm.isClosed)
                    {
                        Application.DoEvents();
                    }
                }
                progressForm = new ProgressForm();
            }

            public static void createNew(Control con)
            {
                con.Refresh();
                createNew();
            }

            public static void Show(string Title, string message)
            {
                progressForm.SetTiltMessage(Title, message);
                // The class's own click handlers are added to the form on every Show call, next to
                // any handler from SetButton1 or SetButton2.
                progressForm.Button1Click += new System.EventHandler(Button1_Clicked);
                progressForm.Button2Click += new System.EventHandler(Button2_Clicked);

                // Cleared before the watcher starts, so a done left true by the previous run does
                // not close the new form at once.
                done = false;
                button1Clicked = false;
                button2Clicked = false;

                // With a button enabled the form is 110 + 135 = 245 high, otherwise 110 + 90 =
                // 200; the details box is visible either way.
                if (progressForm.button1.Enabled || progressForm.button2.Enabled)
                {
                    progressForm.Height = 110 + 135;             // increase form height by 135 (detailsTextBox height + offset distance)
                    progressForm.detailsTextBox.Visible = true;  // show text box
                }
                else
                {
                    progressForm.Height = 110;  // back to original height for form, exclude details text box
                    progressForm.Height = 110 + 90;             // increase form height by 90
                    progressForm.detailsTextBox.Visible = true;  // show text box
                }

                progressForm.Show();
                progressForm.Refresh();

                thread = new Thread(progressThread);
                thread.IsBackground = true;
                thread.Start();
                Utils.sleep(10);
            }
        }
    }
}
