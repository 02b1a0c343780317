// Stand-in for the Unity engine's Java bridge (AndroidJavaObject, AndroidJavaClass,
// AndroidJavaProxy). A Java class is the class of the same full name in this assembly, and its
// methods are called by reflection, picked by name and argument count.
using System;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class AndroidJavaObject
    {
        private readonly Type _type;
        private readonly object _object;

        public AndroidJavaObject(string className, params object[] args)
        {
            _type = FindClass(className);
            _object = Activator.CreateInstance(_type, Unwrap(args));
        }

        /// <summary>
        /// Wraps an object the bridge already has; a null object leaves a class alone.
        /// </summary>
        protected AndroidJavaObject(Type type, object obj)
        {
            _type = type;
            _object = obj;
        }

        public void Call(string methodName, params object[] args)
        {
            Invoke(_type, _object, methodName, Unwrap(args));
        }

        public T Call<T>(string methodName, params object[] args)
        {
            return (T)Invoke(_type, _object, methodName, Unwrap(args));
        }

        public void CallStatic(string methodName, params object[] args)
        {
            Invoke(_type, null, methodName, Unwrap(args));
        }

        public T GetStatic<T>(string fieldName)
        {
            object value = _type.GetField(fieldName).GetValue(null);
            if (typeof(T) == typeof(AndroidJavaObject))
                value = new AndroidJavaObject(value.GetType(), value);
            return (T)value;
        }

        /// <summary>
        /// Calls type's method (a static one when target is null) that has this name and as many
        /// parameters as args.
        /// </summary>
        internal static object Invoke(Type type, object target, string methodName, object[] args)
        {
            BindingFlags flags = BindingFlags.Public | (target == null ? BindingFlags.Static : BindingFlags.Instance);
            MethodInfo method = type.GetMethods(flags).First(m => m.Name == methodName && m.GetParameters().Length == args.Length);
            return method.Invoke(target, args);
        }

        protected static Type FindClass(string className)
        {
            return typeof(AndroidJavaObject).Assembly.GetType(className, true);
        }

        private static object[] Unwrap(object[] args)
        {
            return args.Select(arg => arg is AndroidJavaObject javaObject ? javaObject._object : arg).ToArray();
        }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(FindClass(className), null)
        {
        }
    }

    /// <summary>
    /// Stands for a Java interface; Java calls its methods by name through Invoke.
    /// </summary>
    public class AndroidJavaProxy
    {
        public readonly string javaInterface;

        public AndroidJavaProxy(string javaInterface)
        {
            this.javaInterface = javaInterface;
        }

        public virtual object Invoke(string methodName, object[] args)
        {
            return AndroidJavaObject.Invoke(GetType(), this, methodName, args);
        }
    }
}
