// Stand-in of the XLabs IoC resolver: the head registers one instance per service type and the
// app resolves it by type.
using System;
using System.Collections.Generic;

namespace XLabs.Ioc
{
    public static class Resolver
    {
        static readonly Dictionary<Type, object> services = new Dictionary<Type, object>();

        public static void Register<T>(T instance) where T : class
        {
            lock (services) services[typeof(T)] = instance;
        }

        public static T Resolve<T>() where T : class
        {
            lock (services)
                return services.TryGetValue(typeof(T), out var service) ? (T)service : null;
        }
    }
}
