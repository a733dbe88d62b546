// Stand-in for MvvmCross.Forms.Presenters: presentation attributes and the presenter that places pages (flyout, tabs, modals, navigation stack).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Threading.Tasks;
using MvvmCross.Base;
using MvvmCross.Exceptions;
using MvvmCross.Forms.Presenters.Attributes;
using MvvmCross.Forms.Views;
using MvvmCross.ViewModels;
using Xamarin.Forms;

namespace MvvmCross.Forms.Presenters.Attributes
{
    public enum MasterDetailPosition { Root, Master, Detail }

    public enum TabbedPosition { Root, Tab }

    [AttributeUsage(AttributeTargets.Class)]
    public abstract class MvxBasePresentationAttribute : Attribute
    {
    }

    public abstract class MvxPagePresentationAttribute : MvxBasePresentationAttribute
    {
        public bool WrapInNavigationPage { get; set; } = true;

        public bool NoHistory { get; set; }
    }

    public class MvxMasterDetailPagePresentationAttribute : MvxPagePresentationAttribute
    {
        public MvxMasterDetailPagePresentationAttribute(MasterDetailPosition position = MasterDetailPosition.Detail)
        {
            Position = position;
        }

        public MasterDetailPosition Position { get; set; }
    }

    public class MvxTabbedPagePresentationAttribute : MvxPagePresentationAttribute
    {
        public MvxTabbedPagePresentationAttribute(TabbedPosition position = TabbedPosition.Tab)
        {
            Position = position;
        }

        public TabbedPosition Position { get; set; }
    }

    public class MvxModalPresentationAttribute : MvxPagePresentationAttribute
    {
    }
}

namespace MvvmCross.Forms.Presenters
{
    public interface IMvxFormsPagePresenter
    {
        Application FormsApplication { get; set; }
        IMvxViewModelLoader ViewModelLoader { get; set; }

        /// <summary>MainPage, then the flyout's Detail, a navigation page's or tabbed page's current page, and so on.</summary>
        Page[] CurrentPageTree { get; }

        Page CreatePage(Type viewType, MvxViewModelRequest request, MvxBasePresentationAttribute attribute);
        Task<bool> Show(MvxViewModelRequest request);
        Task<bool> Close(IMvxViewModel viewModel);
    }

    public class MvxFormsPagePresenter : IMvxFormsPagePresenter
    {
        private const string MenuTitle = "Menu";
        private static readonly Dictionary<Type, Type> PageTypes = new Dictionary<Type, Type>();
        private Application _formsApplication;

        public MvxFormsPagePresenter(IMvxViewModelLoader viewModelLoader)
        {
            ViewModelLoader = viewModelLoader;
        }

        public Application FormsApplication { get => _formsApplication ?? Application.Current; set => _formsApplication = value; }

        public IMvxViewModelLoader ViewModelLoader { get; set; }

        public Page[] CurrentPageTree
        {
            get
            {
                var tree = new List<Page>();
                for (var page = FormsApplication?.MainPage; page != null; page = ShownChild(page))
                    tree.Add(page);
                return tree.ToArray();
            }
        }

        public Page CreatePage(Type viewType, MvxViewModelRequest request, MvxBasePresentationAttribute attribute)
        {
            Page page = null;
            try { page = (Page)Activator.CreateInstance(viewType); }
            catch (TargetInvocationException e) { ExceptionDispatchInfo.Capture(e.InnerException).Throw(); }
            if (page is IMvxPage mvxPage)
                mvxPage.ViewModel = (request as MvxViewModelInstanceRequest)?.ViewModelInstance ?? ViewModelLoader.LoadViewModel(request, null, null);
            return page;
        }

        public async Task<bool> Show(MvxViewModelRequest request)
        {
            var viewType = GetPageType(request.ViewModelType);
            var attribute = viewType.GetCustomAttribute<MvxBasePresentationAttribute>();
            var page = CreatePage(viewType, request, attribute);
            var flyoutHost = CurrentPageTree.OfType<FlyoutPage>().FirstOrDefault();
            switch (attribute)
            {
                case MvxMasterDetailPagePresentationAttribute root when root.Position == MasterDetailPosition.Root:
                    var flyoutPage = (FlyoutPage)page;
                    flyoutPage.Flyout = flyoutPage.Flyout ?? new ContentPage { Title = MenuTitle };
                    flyoutPage.Detail = flyoutPage.Detail ?? new ContentPage();
                    FormsApplication.MainPage = flyoutPage;
                    return true;
                case MvxMasterDetailPagePresentationAttribute master when master.Position == MasterDetailPosition.Master && flyoutHost != null:
                    page.Title = string.IsNullOrEmpty(page.Title) ? MenuTitle : page.Title;
                    flyoutHost.Flyout = master.WrapInNavigationPage ? new NavigationPage(page) { Title = page.Title } : page;
                    return true;
                case MvxMasterDetailPagePresentationAttribute detail when flyoutHost != null:
                    await ShowDetail(flyoutHost, page, detail);
                    flyoutHost.IsPresented = false;
                    return true;
                // Position is not checked: a TabbedPage falls through to the navigation push
                // below, and a Root-positioned page is added as a tab; MvvmCross shows a Root
                // tabbed page as the root page.
                case MvxTabbedPagePresentationAttribute _ when !(page is TabbedPage):
                    var tabbedPage = CurrentPageTree.OfType<TabbedPage>().LastOrDefault();
                    tabbedPage?.Children.Add(page);
                    return tabbedPage != null;
                case MvxModalPresentationAttribute modal:
                    await FormsApplication.MainPage.Navigation.PushModalAsync(modal.WrapInNavigationPage ? new NavigationPage(page) : page);
                    return true;
                default:
                    var navigationPage = CurrentPageTree.OfType<NavigationPage>().LastOrDefault();
                    if (navigationPage != null)
                        await navigationPage.PushAsync(page);
                    else
                        FormsApplication.MainPage = new NavigationPage(page);
                    return true;
            }
        }

        /// <summary>
        /// Pushes onto the detail's navigation page; a page of the type at its root (or NoHistory) starts a new one.
        /// </summary>
        private static async Task ShowDetail(FlyoutPage host, Page page, MvxPagePresentationAttribute attribute)
        {
            if (!attribute.WrapInNavigationPage)
                host.Detail = page;
            else if (host.Detail is NavigationPage navigationPage && !attribute.NoHistory && navigationPage.RootPage.GetType() != page.GetType())
                await navigationPage.PushAsync(page);
            else
                host.Detail = new NavigationPage(page);
        }

        public async Task<bool> Close(IMvxViewModel viewModel)
        {
            var navigation = FormsApplication?.MainPage?.Navigation;
            if (navigation?.ModalStack.LastOrDefault() is Page modal && Shows(modal, viewModel))
            {
                await navigation.PopModalAsync();
                return true;
            }
            foreach (var parent in Enumerable.Reverse(CurrentPageTree))
            {
                if (parent is NavigationPage navigationPage && navigationPage.Navigation.NavigationStack.Count > 1
                    && navigationPage.Navigation.NavigationStack.FirstOrDefault(p => Shows(p, viewModel)) is Page shown)
                {
                    if (shown == navigationPage.CurrentPage)
                        await navigationPage.PopAsync();
                    else
                        navigationPage.Navigation.RemovePage(shown);
                    return true;
                }
                if (parent is TabbedPage tabbedPage && tabbedPage.Children.FirstOrDefault(p => Shows(p, viewModel)) is Page tab)
                {
                    tabbedPage.Children.Remove(tab);
                    return true;
                }
            }
            return false;
        }

        private static bool Shows(Page page, IMvxViewModel viewModel)
            => (page as IMvxPage)?.ViewModel == viewModel || (page as NavigationPage)?.RootPage is IMvxPage root && root.ViewModel == viewModel;

        private static Page ShownChild(Page page)
        {
            switch (page)
            {
                case FlyoutPage flyoutPage: return flyoutPage.Detail;
                case NavigationPage navigationPage: return navigationPage.CurrentPage;
                case TabbedPage tabbedPage: return tabbedPage.CurrentPage;
                default: return null;
            }
        }

        /// <summary>The page class implementing IMvxPage of exactly this view model type, from the loaded assemblies.</summary>
        private static Type GetPageType(Type viewModelType)
        {
            lock (PageTypes)
            {
                if (PageTypes.TryGetValue(viewModelType, out var pageType))
                    return pageType;
                // Only the IMvxPage<> interface is matched here; MvvmCross also pairs pages with
                // view models by name when a page is not generic.
                var pageInterface = typeof(IMvxPage<>).MakeGenericType(viewModelType);
                pageType = MvxAssemblies.Referencing()
                    .SelectMany(LoadableTypes)
                    .FirstOrDefault(t => !t.IsAbstract && pageInterface.IsAssignableFrom(t))
                    ?? throw new MvxException($"No page found for {viewModelType.FullName}");
                return PageTypes[viewModelType] = pageType;
            }
        }

        private static IEnumerable<Type> LoadableTypes(Assembly assembly)
        {
            try
            {
                return assembly.GetTypes();
            }
            catch (ReflectionTypeLoadException e)
            {
                return e.Types.Where(t => t != null);
            }
        }
    }
}
