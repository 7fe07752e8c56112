/*
 * Routes System.Diagnostics trace output into a WinForms TextBox by registering itself in the
 * global Trace.Listeners collection. Each write is marshalled to the control's UI thread through
 * Control.Invoke, using a delegate chosen at construction. The text box keeps only a bounded tail
 * of the accumulated text. The parameterless constructor does not register, so AddListener must be
 * called to attach a target and join the collection, and RemoveListener detaches it.
 */
using System;
using System.Diagnostics;
using System.Windows.Forms;

namespace SolleNix
{
    internal class TextboxTraceListener : TraceListener
    {
        public enum Category
        {
            None,
            Output,
            AISG
        }

        private delegate void StringSendDelegate(string message);
        private TextBox _target;
        private Label _targetLabel;
        private StringSendDelegate _invokeWrite;
        private Category _category;

        public TextboxTraceListener(Category category, TextBox textBox)
        {
            _category = category;
            _target = textBox;

            TraceListenerCollection col = Trace.Listeners;

            // The Contains check keeps the listener from being added twice, which would make every
            // trace line appear twice.
            if (!col.Contains(this))
            {
                col.Add(this);
            }

            _invokeWrite = SendString;
        }

        public TextboxTraceListener()
        {
            _target = null;

            // Only the write delegate is prepared here; _category stays None until AddListener
            // sets it.
            _invokeWrite = SendString;
        }


        public void AddListener(Category category, TextBox textBox)
        {
            _category = category;
            _target = textBox;

            TraceListenerCollection col = Trace.Listeners;

            if (!col.Contains(this))
            {
                col.Add(this);
            }
        }


        public void RemoveListener()
        {
            TraceListenerCollection col = Trace.Listeners;

            if (col.Contains(this))
            {
                Flush();
                col.Remove(this);
            }
        }


        public TextboxTraceListener(Category category, Label label)
        {
            _category = category;
            _targetLabel = label;

            _targetLabel = null;

            TraceListenerCollection col = Trace.Listeners;

            if (!col.Contains(this))
            {
                col.Add(this);
            }

            _invokeWrite = SendStringToLabel;
        }

        public override void Write(string message)
        {
            try
            {
                // Invoke blocks the calling thread until the UI thread has run the delegate. Any
                // exception, such as one from a disposed control, is discarded by the empty catch.
                if (_target != null)
                    _target.Invoke(_invokeWrite, message);
                if (_targetLabel != null)
                    _targetLabel.Invoke(_invokeWrite, message);
            }
            catch
            {

            }

        }

        public override void WriteLine(string message)
        {
            try
            {
                if (_target != null)
                    _target.Invoke(_invokeWrite, (message + Environment.NewLine));
                if (_targetLabel != null)
                    _targetLabel.Invoke(_invokeWrite, message);
            }
            catch
            { }
        }

        public override void Write(string message, string category)
        {
            try
            {
                // Only messages whose category string equals the enum member's name, for example
                // "Output", are shown; all others are ignored.
                if (category == _category.ToString("F"))
                {
                    if (_target != null)
                        _target.Invoke(_invokeWrite, (message + Environment.NewLine));
                    if (_targetLabel != null)
                        _targetLabel.Invoke(_invokeWrite, message);
                }
            }
            catch
            {

            }
        }

        private void SendString(string message)
        {
            try
            {
                // Keeps the total at most 210000 characters. With a 10-character message and
                // 300000 existing characters, len is 209990, so the last 209990 characters plus
                // the message remain. A message longer than 210000 makes len negative, Substring
                // throws, and the message is dropped.
                int len = Math.Min(210000 - message.Length, _target.Text.Length);
                string s = _target.Text.Substring(_target.Text.Length - len, len);
                _target.Text = s + message;
            }
            catch
            {

            }
        }

        private void SendStringToLabel(string message)
        {
            _targetLabel.Text = message;
        }
    }
}
