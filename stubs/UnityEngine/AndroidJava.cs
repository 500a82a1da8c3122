// Stand-in for UnityEngine.AndroidJavaClass/AndroidJavaObject: any class name; calls print one line and return defaults or what a test set.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class AndroidJavaObject : IDisposable
    {
        // Test hook: what a call answers instead of the default, by "class.method" (e.g. the ad SDK's
        // "com.magicseven.lib.SDKAgent.hasVideo" = true makes a video available).
        public static readonly Dictionary<string, object> TestAnswers = new Dictionary<string, object>();

        readonly string m_ClassName;

        public AndroidJavaObject(string className, params object[] args)
        {
            // No Java object is made; only the class name is kept.
            m_ClassName = className;
            if (args.Length > 0)
            {
                Print("<init>", args);
            }
        }

        void Print(string method, object[] args)
        {
            Console.WriteLine("AndroidJava: " + m_ClassName + "." + method + "(" + string.Join(", ", args.Select(a => a is AndroidJavaObject j ? j.m_ClassName : Convert.ToString(a))) + ")");
        }

        static T Default<T>(string className)
        {
            if (TestAnswers.TryGetValue(className, out object answer))
            {
                return (T)answer;
            }
            return typeof(AndroidJavaObject).IsAssignableFrom(typeof(T)) ? (T)(object)new AndroidJavaObject(className) : default(T);
        }

        public void Call(string methodName, params object[] args)
        {
            Print(methodName, args);
        }

        public T Call<T>(string methodName, params object[] args)
        {
            Print(methodName, args);
            return Default<T>(m_ClassName + "." + methodName);
        }

        public void CallStatic(string methodName, params object[] args)
        {
            Print(methodName, args);
        }

        public T CallStatic<T>(string methodName, params object[] args)
        {
            Print(methodName, args);
            return Default<T>(m_ClassName + "." + methodName);
        }

        public T Get<T>(string fieldName)
        {
            Print(fieldName, new object[0]);
            return Default<T>(m_ClassName + "." + fieldName);
        }

        public void Set<T>(string fieldName, T val)
        {
            // Only printed; a later Get does not see the value.
            Print(fieldName, new object[] { val });
        }

        public T GetStatic<T>(string fieldName)
        {
            Print(fieldName, new object[0]);
            return Default<T>(m_ClassName + "." + fieldName);
        }

        public void SetStatic<T>(string fieldName, T val)
        {
            Print(fieldName, new object[] { val });
        }

        public void Dispose()
        {
        }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className)
        {
        }
    }
}
