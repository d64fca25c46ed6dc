// Stand-in for the Medicine library: only the attributes and the singleton registry that the save system calls,
// written from those callers.
using System;

namespace Medicine
{
    public static class Register
    {
        /// <summary>Marks a component that registers itself as the one instance of its type.</summary>
        public class Single : Attribute { }
    }

    public static class Inject
    {
        /// <summary>Marks a member that reads the one registered instance of its type.</summary>
        public class Single : Attribute { }
    }

    public static class RuntimeHelpers
    {
        public static class Singleton<T> where T : class
        {
            private static T instance;

            public static void RegisterInstance(T obj) => instance = obj;

            public static void UnregisterInstance(T obj)
            {
                if (instance == obj)
                    instance = null;
            }

            /// <summary>The registered instance, or null when none is registered.</summary>
            public static T GetInstance() => instance;
        }
    }
}
