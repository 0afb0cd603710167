// Stand-in for the Unity engine's bridge to the phone's Java side (UnityEngine.AndroidJavaObject and
// AndroidJavaClass): every call is printed as "Android: <class or object>.<member>(<arguments>)".
// Values read back come from this machine where one applies (java.util.Locale: the current culture);
// other calls give the type's default, except that a call answering a Java object gives an object
// named after the call that made it, so calls on it (and arguments made of it) print too.
using System;
using System.Collections.Generic;
using System.Globalization;

namespace UnityEngine
{
	public class AndroidJavaObject
	{
		protected string _className;
		private string _label;
		private CultureInfo _locale;

		public AndroidJavaObject(string className, params object[] args)
		{
			_className = NormaliseClassName(className);
			_label = _className;
			Print("new " + _className + "(" + FormatArguments(args) + ")");
		}

		// An object that the Java side handed back; label says where it came from.
		internal AndroidJavaObject(string className, string label)
		{
			_className = className;
			_label = label;
		}

		internal string label
		{
			get { return _label; }
		}

		public void Call(string methodName, params object[] args)
		{
			Print(_label + "." + methodName + "(" + FormatArguments(args) + ")");
		}

		public T Call<T>(string methodName, params object[] args)
		{
			string call = _label + "." + methodName + "(" + FormatArguments(args) + ")";
			Print(call);
			if(_locale != null && methodName == "toString")
			{
				return Answer<T>(_locale.Name.Replace('-', '_'));
			}
			return Default<T>(call);
		}

		public T CallStatic<T>(string methodName, params object[] args)
		{
			string call = _className + "." + methodName + "(" + FormatArguments(args) + ")";
			Print(call);
			if(_className == "java.util.Locale" && methodName == "getDefault" && typeof(T) == typeof(AndroidJavaObject))
			{
				AndroidJavaObject locale = new AndroidJavaObject("java.util.Locale", "java.util.Locale.getDefault()");
				locale._locale = CultureInfo.CurrentCulture;
				return (T)(object)locale;
			}
			return Default<T>(call);
		}

		public T GetStatic<T>(string fieldName)
		{
			Print(_className + "." + fieldName);
			return Default<T>(_className + "." + fieldName);
		}

		public override string ToString()
		{
			return _label;
		}

		private static T Answer<T>(string value)
		{
			return typeof(T) == typeof(string) ? (T)(object)value : default(T);
		}

		private static T Default<T>(string label)
		{
			if(typeof(T) == typeof(AndroidJavaObject))
			{
				return (T)(object)new AndroidJavaObject("java.lang.Object", label);
			}
			return default(T);
		}

		private static string NormaliseClassName(string className)
		{
			return className.Replace('/', '.');
		}

		private static void Print(string call)
		{
			Console.WriteLine("Android: " + call);
		}

		private static string FormatArguments(object[] args)
		{
			if(args == null)
			{
				return string.Empty;
			}
			List<string> parts = new List<string>();
			foreach(object arg in args)
			{
				parts.Add(FormatArgument(arg));
			}
			return string.Join(", ", parts);
		}

		private static string FormatArgument(object arg)
		{
			if(arg == null)
			{
				return "null";
			}
			if(arg is string)
			{
				return "\"" + arg + "\"";
			}
			if(arg is bool)
			{
				return (bool)arg ? "true" : "false";
			}
			if(arg is Array)
			{
				List<string> parts = new List<string>();
				foreach(object item in (Array)arg)
				{
					parts.Add(FormatArgument(item));
				}
				return "[" + string.Join(", ", parts) + "]";
			}
			return Convert.ToString(arg, CultureInfo.InvariantCulture);
		}
	}

	public class AndroidJavaClass : AndroidJavaObject
	{
		public AndroidJavaClass(string className) : base(className.Replace('/', '.'), className.Replace('/', '.'))
		{
		}
	}
}
