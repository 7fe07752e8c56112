/*
 * Describes one unit of work for the single-worker AISG thread pool: a target Type, a method name
 * and an argument list. The worker calls that public static method by reflection and passes its
 * Global.TestResult, or a failed result built from any exception, to OnTaskComplete; tasks aimed
 * at AISGPoller go straight to poll and raise no event.
 */
using System;
using System.Collections.Generic;

namespace Swap_Configuration.AISG
{
    [Serializable()]
    public class AISGTask
    {
        //The custom EventArgs to store needed parameters for delegate func
        public class ScriptTaskEventArgs : EventArgs
        {
            public string TestConditions { get; set; }
            public Global.TestResult TestResults { get; set; }
        }

        public delegate void OnTaskCompleteDelegate(AISGTask sender, ScriptTaskEventArgs e);
        public event OnTaskCompleteDelegate OnTaskComplete;

        public void taskCompletedEventCallBack(ScriptTaskEventArgs e)
        {
            if (OnTaskComplete != null)
            {
                OnTaskComplete(this, e);
            }
        }

        private Type _className;
        private String _methodName;
        private List<Object> _args;

        public System.Type ClassName
        {
            get { return _className; }
            set { _className = value; }
        }

        public string MethodName
        {
            get { return _methodName; }
            set { _methodName = value; }
        }

        public List<Object> Args
        {
            get { return _args; }
            set { _args = value; }
        }
    }
}
