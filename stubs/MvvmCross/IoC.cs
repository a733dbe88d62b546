// Stand-in for MvvmCross 8 (core): the static IoC entry and the container with constructor injection.
using System;
using System.Collections.Concurrent;
using System.Linq;
using MvvmCross.Exceptions;
using MvvmCross.IoC;

namespace MvvmCross
{
    public static class Mvx
    {
        public static IMvxIoCProvider IoCProvider { get; internal set; }
    }
}

namespace MvvmCross.Exceptions
{
    public class MvxException : Exception
    {
        public MvxException(string message) : base(message) { }
    }
}

namespace MvvmCross.IoC
{
    public interface IMvxIoCProvider
    {
        T Resolve<T>() where T : class;
        bool TryResolve<T>(out T resolved) where T : class;
        object IoCConstruct(Type type);
        void RegisterSingleton<TInterface>(TInterface theObject) where TInterface : class;
        void RegisterSingleton(Type tInterface, Func<object> theConstructor);
        void LazyConstructAndRegisterSingleton<TInterface, TType>() where TInterface : class where TType : class, TInterface;
    }

    /// <summary>Registrations map a type to a factory; singletons are wrapped in Lazy so they are built once.</summary>
    public class MvxIoCProvider : IMvxIoCProvider
    {
        private readonly ConcurrentDictionary<Type, Func<object>> _factories = new ConcurrentDictionary<Type, Func<object>>();

        public T Resolve<T>() where T : class => (T)Resolve(typeof(T));

        private object Resolve(Type type)
        {
            if (_factories.TryGetValue(type, out var factory))
                return factory();
            // This stub builds unregistered concrete classes on demand, while the MvvmCross
            // container resolves only registered types and fails for others.
            if (IsConstructable(type))
                return IoCConstruct(type);
            throw new MvxException($"Failed to resolve type {type.FullName}");
        }

        private bool CanResolve(Type type) => _factories.ContainsKey(type) || IsConstructable(type);

        public bool TryResolve<T>(out T resolved) where T : class
        {
            resolved = CanResolve(typeof(T)) ? Resolve<T>() : null;
            return resolved != null;
        }

        /// <summary>Uses the public constructor with the most parameters that can all be resolved.</summary>
        public object IoCConstruct(Type type)
        {
            var ctor = type.GetConstructors()
                .OrderByDescending(c => c.GetParameters().Length)
                .FirstOrDefault(c => c.GetParameters().All(p => CanResolve(p.ParameterType)))
                ?? throw new MvxException($"No constructor of {type.FullName} can be satisfied");
            return ctor.Invoke(ctor.GetParameters().Select(p => Resolve(p.ParameterType)).ToArray());
        }

        public void RegisterSingleton<TInterface>(TInterface theObject) where TInterface : class
            => _factories[typeof(TInterface)] = () => theObject;

        public void LazyConstructAndRegisterSingleton<TInterface, TType>() where TInterface : class where TType : class, TInterface
            => RegisterSingleton(typeof(TInterface), () => IoCConstruct(typeof(TType)));

        public void RegisterSingleton(Type tInterface, Func<object> theConstructor)
        {
            var lazy = new Lazy<object>(theConstructor);
            _factories[tInterface] = () => lazy.Value;
        }

        private static bool IsConstructable(Type type) => type.IsClass && !type.IsAbstract && type != typeof(string) && !type.IsGenericTypeDefinition;
    }

    /// <summary>
    /// Empty in this stub, while the MvvmCross property injector fills properties of objects the
    /// container constructs.
    /// </summary>
    public class MvxPropertyInjector
    {
    }
}
