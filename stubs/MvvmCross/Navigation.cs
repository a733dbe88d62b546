// Stand-in for MvvmCross.Navigation: loads view models, raises WillNavigate/DidNavigate, shows them through the page presenter, follows link routes.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using MvvmCross.Base;
using MvvmCross.Exceptions;
using MvvmCross.Forms.Presenters;
using MvvmCross.Navigation.EventArguments;
using MvvmCross.ViewModels;

namespace MvvmCross.Navigation.EventArguments
{
    public interface IMvxNavigateEventArgs
    {
        IMvxViewModel ViewModel { get; }
        bool Cancel { get; set; }
    }

    public class MvxNavigateEventArgs : EventArgs, IMvxNavigateEventArgs
    {
        public MvxNavigateEventArgs(IMvxViewModel viewModel)
        {
            ViewModel = viewModel;
        }

        public IMvxViewModel ViewModel { get; }

        public bool Cancel { get; set; }
    }
}

namespace MvvmCross.Navigation
{
    public interface IMvxNavigationService
    {
        event EventHandler<IMvxNavigateEventArgs> WillNavigate;
        event EventHandler<IMvxNavigateEventArgs> DidNavigate;

        Task<bool> Navigate<TViewModel>(IMvxBundle presentationBundle = null, CancellationToken cancellationToken = default) where TViewModel : IMvxViewModel;
        Task<bool> Navigate<TViewModel, TParameter>(TParameter param, IMvxBundle presentationBundle = null, CancellationToken cancellationToken = default) where TViewModel : IMvxViewModel<TParameter>;
        Task<bool> Navigate(Type viewModelType, IMvxBundle presentationBundle = null, CancellationToken cancellationToken = default);
        Task<bool> Navigate(IMvxViewModel viewModel, IMvxBundle presentationBundle = null, CancellationToken cancellationToken = default);
        Task<bool> Navigate(string path, IMvxBundle presentationBundle = null, CancellationToken cancellationToken = default);
        Task<bool> Close(IMvxViewModel viewModel, CancellationToken cancellationToken = default);
    }

    public class MvxNavigationService : IMvxNavigationService
    {
        private readonly IMvxViewModelLoader _loader;
        private readonly IMvxFormsPagePresenter _presenter;
        private List<MvxNavigationAttribute> _routes;

        public MvxNavigationService(IMvxViewModelLoader loader, IMvxFormsPagePresenter presenter)
        {
            _loader = loader;
            _presenter = presenter;
        }

        public event EventHandler<IMvxNavigateEventArgs> WillNavigate;
        public event EventHandler<IMvxNavigateEventArgs> DidNavigate;

        /// <summary>
        /// The presentation bundle and cancellation token are ignored throughout this stub, while
        /// MvvmCross passes the bundle's values on to the presenter with the request.
        /// </summary>
        public Task<bool> Navigate<TViewModel>(IMvxBundle presentationBundle = null, CancellationToken cancellationToken = default) where TViewModel : IMvxViewModel
            => Navigate(typeof(TViewModel), presentationBundle, cancellationToken);

        public Task<bool> Navigate<TViewModel, TParameter>(TParameter param, IMvxBundle presentationBundle = null, CancellationToken cancellationToken = default) where TViewModel : IMvxViewModel<TParameter>
        {
            var request = new MvxViewModelInstanceRequest(typeof(TViewModel));
            return Show(request, _loader.LoadViewModel(request, param, null, null));
        }

        public Task<bool> Navigate(Type viewModelType, IMvxBundle presentationBundle = null, CancellationToken cancellationToken = default)
            => Load(new MvxViewModelInstanceRequest(viewModelType));

        public Task<bool> Navigate(IMvxViewModel viewModel, IMvxBundle presentationBundle = null, CancellationToken cancellationToken = default)
            => Show(new MvxViewModelInstanceRequest(viewModel.GetType()), viewModel);

        /// <summary>Follows the first [assembly: MvxNavigation] route whose pattern matches the path.</summary>
        public async Task<bool> Navigate(string path, IMvxBundle presentationBundle = null, CancellationToken cancellationToken = default)
        {
            path = path ?? string.Empty;
            _routes = _routes ?? MvxAssemblies.Referencing().SelectMany(a => a.GetCustomAttributes<MvxNavigationAttribute>()).ToList();
            foreach (var route in _routes)
            {
                var regex = new Regex(route.UriRegex, RegexOptions.IgnoreCase);
                var match = regex.Match(path);
                if (!match.Success)
                    continue;
                var values = QueryValues(path);
                foreach (var name in regex.GetGroupNames().Where(n => !int.TryParse(n, out _) && match.Groups[n].Success))
                    values[name] = match.Groups[name].Value;
                // The route's type is always loaded as a view model in this stub, while MvvmCross
                // treats a type implementing IMvxNavigationFacade as a facade that chooses the
                // view model request to build.
                return await Load(new MvxViewModelInstanceRequest(route.ViewModelOrFacade) { ParameterValues = values });
            }
            throw new MvxException($"Navigation route request could not be obtained for path: {path}");
        }

        /// <summary>
        /// This stub does not raise any close events, while MvvmCross raises WillClose and DidClose
        /// around closing.
        /// </summary>
        public Task<bool> Close(IMvxViewModel viewModel, CancellationToken cancellationToken = default) => _presenter.Close(viewModel);

        private static Dictionary<string, string> QueryValues(string path)
        {
            var values = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            var query = path.IndexOf('?') is var i && i >= 0 ? path.Substring(i + 1) : string.Empty;
            foreach (var pair in query.Split(new[] { '&' }, StringSplitOptions.RemoveEmptyEntries))
            {
                var parts = pair.Split(new[] { '=' }, 2);
                values[parts[0]] = parts.Length > 1 ? parts[1] : string.Empty;
            }
            return values;
        }

        private Task<bool> Load(MvxViewModelInstanceRequest request) => Show(request, _loader.LoadViewModel(request, null, null));

        private async Task<bool> Show(MvxViewModelInstanceRequest request, IMvxViewModel viewModel)
        {
            request.ViewModelInstance = viewModel;
            var args = new MvxNavigateEventArgs(viewModel);
            WillNavigate?.Invoke(this, args);
            if (args.Cancel)
                return false;
            if (!await _presenter.Show(request))
                return false;
            DidNavigate?.Invoke(this, args);
            if (viewModel.InitializeTask != null)
                await viewModel.InitializeTask;
            return true;
        }
    }
}
