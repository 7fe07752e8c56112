/*
 * Describes one unit of work for AISGThreadPool: a Type, the name of a public static method on it,
 * and an argument list passed to that method as its single parameter. When the call ends, the
 * worker raises OnTaskComplete through taskCompletedEventCallBack with the TestResult it obtained.
 */
using System;
using System.Xml.Serialization;
using System.Collections.Generic;
using SolleNix.Scripts;

namespace SolleNix.AISG
{
	[Serializable]
	public class AISGTask
	{
		public class ScriptTaskEventArgs : EventArgs
		{
			public TestResult TestResults { get; set; }
			public string TestConditions { get; set; }
		}

		public event OnTaskCompleteDelegate OnTaskComplete;

		public delegate void OnTaskCompleteDelegate(AISGTask sender, ScriptTaskEventArgs e);

		private bool taskCompleted = false;

		public void taskCompletedEventCallBack(ScriptTaskEventArgs e)
		{
			// With no subscribers the result is simply dropped.
			if (OnTaskComplete != null) {
				OnTaskComplete(this, e);
			}
		}

		private Type _className;

		public Type ClassName {
			get { return _className; }
			set { _className = value; }
		}

		private string _methodName;

		public string MethodName {
			get { return _methodName; }
			set { _methodName = value; }
		}

		private List<object> _args;

		public List<object> Args {
			get { return _args; }
			set { _args = value; }
		}
	}
}
