// Stand-in for MvvmCross.ViewModels: change notification, view models and their lifecycle, application, app start and loader.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using MvvmCross.Base;
using MvvmCross.Navigation;
using MvvmCross.Navigation.EventArguments;

namespace MvvmCross.ViewModels
{
    /// <summary>Raises PropertyChanged on the calling thread.</summary>
    public abstract class MvxNotifyPropertyChanged : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        public Task RaisePropertyChanged<T>(Expression<Func<T>> property)
            => RaisePropertyChanged(MvxExpression.MemberPath(property).Split('.').Last());

        public virtual Task RaisePropertyChanged([CallerMemberName] string whichProperty = "")
        {
            // The event fires synchronously on whatever thread called it, so a change made off the
            // main thread reaches its handlers off the main thread; MvvmCross by default marshals
            // it to the main thread.
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(whichProperty));
            return Task.CompletedTask;
        }

        public virtual Task RaiseAllPropertiesChanged() => RaisePropertyChanged(string.Empty);

        protected virtual bool SetProperty<T>(ref T storage, T value, [CallerMemberName] string propertyName = null)
        {
            if (EqualityComparer<T>.Default.Equals(storage, value))
                return false;
            storage = value;
            RaisePropertyChanged(propertyName);
            return true;
        }
    }

    public interface IMvxViewModel : INotifyPropertyChanged
    {
        Task InitializeTask { get; set; }
        void Prepare();
        Task Initialize();
        void ViewAppearing();
        void ViewAppeared();
        void ViewDisappearing();
        void ViewDisappeared();
    }

    public interface IMvxViewModel<TParameter> : IMvxViewModel
    {
        void Prepare(TParameter parameter);
    }

    public abstract class MvxViewModel : MvxNotifyPropertyChanged, IMvxViewModel
    {
        /// <summary>The running Initialize(), started by the loader.</summary>
        public Task InitializeTask { get; set; }

        public virtual void Prepare() { }

        public virtual Task Initialize() => Task.CompletedTask;

        public virtual void ViewAppearing() { }

        public virtual void ViewAppeared() { }

        public virtual void ViewDisappearing() { }

        public virtual void ViewDisappeared() { }
    }

    public abstract class MvxViewModel<TParameter> : MvxViewModel, IMvxViewModel<TParameter>
    {
        public abstract void Prepare(TParameter parameter);
    }

    public interface IMvxApplication
    {
        void Initialize();
    }

    public class MvxApplication : IMvxApplication
    {
        public virtual void Initialize() { }

        protected void RegisterAppStart<TMvxAppStart>() where TMvxAppStart : class, IMvxAppStart
            => Mvx.IoCProvider.LazyConstructAndRegisterSingleton<IMvxAppStart, TMvxAppStart>();

        /// <summary>The concrete classes of the application's assembly.</summary>
        protected IEnumerable<Type> CreatableTypes()
            => GetType().Assembly.GetTypes().Where(t => t.IsClass && !t.IsAbstract && !t.IsGenericTypeDefinition && t.GetConstructors().Any());
    }

    public interface IMvxAppStart
    {
        bool IsStarted { get; }
        Task StartAsync(object hint = null);
    }

    public abstract class MvxAppStart : IMvxAppStart
    {
        protected readonly IMvxNavigationService NavigationService;

        /// <summary>
        /// The application is not kept, so no startup hook runs before the first navigation;
        /// MvvmCross's app start keeps it and calls its Startup first.
        /// </summary>
        protected MvxAppStart(IMvxApplication application, IMvxNavigationService navigationService)
        {
            NavigationService = navigationService;
        }

        public bool IsStarted { get; private set; }

        public async Task StartAsync(object hint = null)
        {
            IsStarted = true;
            await NavigateToFirstViewModel(hint);
        }

        protected abstract Task NavigateToFirstViewModel(object hint = null);
    }

    /// <summary>Saved state; nothing is saved here, the app passes null.</summary>
    public interface IMvxBundle
    {
    }

    public class MvxViewModelRequest
    {
        public MvxViewModelRequest(Type viewModelType)
        {
            ViewModelType = viewModelType;
        }

        public Type ViewModelType { get; set; }

        /// <summary>Values for the view model's Init(...), from a navigation link.</summary>
        public IDictionary<string, string> ParameterValues { get; set; }
    }

    public class MvxViewModelInstanceRequest : MvxViewModelRequest
    {
        public MvxViewModelInstanceRequest(Type viewModelType) : base(viewModelType) { }

        public IMvxViewModel ViewModelInstance { get; set; }
    }

    public interface IMvxViewModelLoader
    {
        IMvxViewModel LoadViewModel(MvxViewModelRequest request, IMvxBundle savedState, IMvxNavigateEventArgs navigationArgs);
        IMvxViewModel LoadViewModel<TParameter>(MvxViewModelRequest request, TParameter param, IMvxBundle savedState, IMvxNavigateEventArgs navigationArgs);
    }

    /// <summary>Builds the view model through IoC, then Init(link values), Prepare(), Prepare(param) and starts Initialize().</summary>
    public class MvxViewModelLoader : IMvxViewModelLoader
    {
        /// <summary>
        /// savedState and navigationArgs are ignored in this stub, whereas MvvmCross reloads the
        /// view model's state from a non-null savedState.
        /// </summary>
        public IMvxViewModel LoadViewModel(MvxViewModelRequest request, IMvxBundle savedState, IMvxNavigateEventArgs navigationArgs)
            => Load(request, null);

        public IMvxViewModel LoadViewModel<TParameter>(MvxViewModelRequest request, TParameter param, IMvxBundle savedState, IMvxNavigateEventArgs navigationArgs)
            => Load(request, vm => (vm as IMvxViewModel<TParameter>)?.Prepare(param));

        private static IMvxViewModel Load(MvxViewModelRequest request, Action<IMvxViewModel> prepare)
        {
            if ((request as MvxViewModelInstanceRequest)?.ViewModelInstance is IMvxViewModel existing)
                return existing;
            var viewModel = (IMvxViewModel)Mvx.IoCProvider.IoCConstruct(request.ViewModelType);
            if (request.ParameterValues != null)
                CallInit(viewModel, request.ParameterValues);
            viewModel.Prepare();
            prepare?.Invoke(viewModel);
            viewModel.InitializeTask = viewModel.Initialize();
            return viewModel;
        }

        private static void CallInit(IMvxViewModel viewModel, IDictionary<string, string> values)
        {
            var init = viewModel.GetType().GetMethods(BindingFlags.Public | BindingFlags.Instance).FirstOrDefault(m => m.Name == "Init");
            // Each Init parameter gets the link's raw string by name, or null when the link lacks
            // it; MvvmCross converts the string to the parameter's type, so an Init taking a
            // non-string parameter fails here where it works there.
            init?.Invoke(viewModel, init.GetParameters().Select(p => values.TryGetValue(p.Name, out var v) ? v : null).ToArray<object>());
        }
    }

    /// <summary>A link route: a URL matching UriRegex opens ViewModelOrFacade.</summary>
    [AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true)]
    public class MvxNavigationAttribute : Attribute
    {
        public MvxNavigationAttribute(Type viewModelOrFacade, string uriRegex)
        {
            ViewModelOrFacade = viewModelOrFacade;
            UriRegex = uriRegex;
        }

        public Type ViewModelOrFacade { get; }

        public string UriRegex { get; }
    }
}

namespace MvvmCross.IoC
{
    /// <summary>Convention registration for an application's Initialize().</summary>
    public static class MvxTypeExtensions
    {
        public static IEnumerable<Type> EndingWith(this IEnumerable<Type> types, string postfix)
            => types.Where(t => t.Name.EndsWith(postfix, StringComparison.Ordinal));

        public static IEnumerable<(Type Implementation, Type[] Services)> AsInterfaces(this IEnumerable<Type> types)
            => types.Select(t => (t, t.GetInterfaces()));

        public static void RegisterAsLazySingleton(this IEnumerable<(Type Implementation, Type[] Services)> pairs)
        {
            foreach (var (implementation, services) in pairs)
            {
                var lazy = new Lazy<object>(() => Mvx.IoCProvider.IoCConstruct(implementation));
                foreach (var service in services)
                    Mvx.IoCProvider.RegisterSingleton(service, () => lazy.Value);
            }
        }
    }
}
