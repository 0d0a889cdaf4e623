// Stand-in for the maker's core library: the class factory that resolves a service type to its implementation. A type
// that the program registered wins; else the one public class with a parameterless constructor among the loaded
// assemblies that implements it.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Social.Core.InversionOfControl
{
    public class CastleClassFactory
    {
        private readonly Dictionary<Type, object> mInstances = new Dictionary<Type, object>();

        public static CastleClassFactory Instance { get; } = new CastleClassFactory();

        /// <summary>Stand-in plumbing: the instance that resolves the service type T.</summary>
        public void Register<T>(T instance)
        {
            lock (mInstances)
                mInstances[typeof(T)] = instance;
        }

        /// <summary>A type whose base can't load (a window, where the process has no WPF) implements nothing.</summary>
        private static bool Implements<T>(Type t)
        {
            try
            {
                return t.IsClass && !t.IsAbstract && typeof(T).IsAssignableFrom(t) && t.GetConstructor(Type.EmptyTypes) != null;
            }
            catch (TypeLoadException)
            {
                return false;
            }
        }

        public T Resolve<T>()
        {
            lock (mInstances)
            {
                if (!mInstances.TryGetValue(typeof(T), out object instance))
                {
                    Type[] candidates = AppDomain.CurrentDomain.GetAssemblies()
                        .SelectMany(a => { try { return a.GetExportedTypes(); } catch (Exception) { return Type.EmptyTypes; } })
                        .Where(t => Implements<T>(t))
                        .ToArray();
                    if (candidates.Length != 1)
                        throw new InvalidOperationException(string.Format("{0} classes implement {1}.", candidates.Length, typeof(T).FullName));
                    instance = Activator.CreateInstance(candidates[0]);
                    mInstances[typeof(T)] = instance;
                }
                return (T)instance;
            }
        }
    }
}
