// Stand-in for Xamarin.Forms' services: MessagingCenter (subscribers held weakly), DependencyService
// ([assembly: Dependency]), Device, and the host hooks through which the device stand-in answers.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace Xamarin.Forms
{
    public static class MessagingCenter
    {
        class Subscription
        {
            public WeakReference Subscriber;
            public Delegate Strong;        // a callback that does not live on the subscriber itself
            public MethodInfo Method;      // a callback on the subscriber, called while it lives
        }

        static readonly Dictionary<(string, Type), List<Subscription>> subscriptions = new Dictionary<(string, Type), List<Subscription>>();

        /// <summary>
        /// source is ignored here, so a subscriber gets every message of this name and sender type.
        /// In Xamarin.Forms, a non-null source limits delivery to messages sent by that sender.
        /// </summary>
        public static void Subscribe<TSender>(object subscriber, string message, Action<TSender> callback, TSender source = null) where TSender : class
        {
            var key = (message, typeof(TSender));
            if (!subscriptions.TryGetValue(key, out var list))
                subscriptions[key] = list = new List<Subscription>();
            var s = new Subscription { Subscriber = new WeakReference(subscriber) };
            if (callback.Target == subscriber)
                s.Method = callback.Method;
            else
                s.Strong = callback;
            list.Add(s);
        }

        public static void Unsubscribe<TSender>(object subscriber, string message) where TSender : class
        {
            if (subscriptions.TryGetValue((message, typeof(TSender)), out var list))
                list.RemoveAll(s => s.Subscriber.Target == subscriber);
        }

        public static void Send<TSender>(TSender sender, string message) where TSender : class
        {
            if (!subscriptions.TryGetValue((message, typeof(TSender)), out var list))
                return;
            list.RemoveAll(s => !s.Subscriber.IsAlive);
            foreach (Subscription s in list.ToList())
            {
                object target = s.Subscriber.Target;
                if (target == null)
                    continue;
                if (s.Strong != null)
                    s.Strong.DynamicInvoke(sender);
                else
                    s.Method.Invoke(target, new object[] { sender });
            }
        }
    }

    [AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true)]
    public class DependencyAttribute : Attribute
    {
        public DependencyAttribute(Type implementor) { Implementor = implementor; }
        public Type Implementor { get; }
    }

    public static class DependencyService
    {
        static readonly Dictionary<Type, object> instances = new Dictionary<Type, object>();

        public static T Get<T>() where T : class
        {
            if (instances.TryGetValue(typeof(T), out object found))
                return (T)found;
            Type implementor = AppDomain.CurrentDomain.GetAssemblies()
                .SelectMany(a => a.GetCustomAttributes<DependencyAttribute>())
                .Select(d => d.Implementor)
                .FirstOrDefault(t => typeof(T).IsAssignableFrom(t));
            if (implementor == null)
                return null;
            var instance = (T)Activator.CreateInstance(implementor, true);
            instances[typeof(T)] = instance;
            return instance;
        }
    }

    [AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true)]
    public class ExportRendererAttribute : Attribute
    {
        public ExportRendererAttribute(Type handler, Type target)
        {
            Handler = handler;
            Target = target;
        }
        public Type Handler { get; }
        public Type Target { get; }
    }

    public static class Device
    {
        public static string RuntimePlatform { get; internal set; }

        /// <summary>
        /// This only prints the address through the host hook. Xamarin.Forms hands the address to
        /// the platform, which opens it.
        /// </summary>
        public static void OpenUri(Uri uri) => Internals.Host.Print("browser: " + uri);

        // One thread: the action runs now.
        public static void BeginInvokeOnMainThread(Action action) => action();
    }
}

namespace Xamarin.Forms.Internals
{
    // What the phone answers: the device stand-in sets these; without one, nothing is answered.
    internal static class Host
    {
        internal static Func<string, string> Ask = question => null;
        internal static Action<string> Print = line => { };
        internal static Action<Page> Rendered;
    }
}
