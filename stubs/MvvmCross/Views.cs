// Stand-in for MvvmCross.Forms.Views: pages that carry a view model and pass appearing/disappearing on to it.
using MvvmCross.Binding.BindingContext;
using MvvmCross.ViewModels;
using Xamarin.Forms;

namespace MvvmCross.Forms.Views
{
    public interface IMvxPage : IMvxBindingContextOwner
    {
        IMvxViewModel ViewModel { get; set; }
    }

    /// <summary>Marks the page of TViewModel for the presenter.</summary>
    public interface IMvxPage<TViewModel> : IMvxPage where TViewModel : class, IMvxViewModel
    {
    }

    internal static class MvxPageLifecycle
    {
        internal static void Appearing(IMvxViewModel viewModel)
        {
            viewModel?.ViewAppearing();
            viewModel?.ViewAppeared();
        }

        internal static void Disappearing(IMvxViewModel viewModel)
        {
            viewModel?.ViewDisappearing();
            viewModel?.ViewDisappeared();
        }
    }

    public class MvxContentPage : ContentPage, IMvxPage
    {
        /// <summary>The view model is the page's BindingContext.</summary>
        public IMvxViewModel ViewModel { get => BindingContext as IMvxViewModel; set { BindingContext = value; OnPropertyChanged(nameof(ViewModel)); OnViewModelSet(); } }

        protected virtual void OnViewModelSet() { }

        protected override void OnAppearing() { base.OnAppearing(); MvxPageLifecycle.Appearing(ViewModel); }

        protected override void OnDisappearing() { base.OnDisappearing(); MvxPageLifecycle.Disappearing(ViewModel); }
    }

    public class MvxContentPage<TViewModel> : MvxContentPage, IMvxPage<TViewModel> where TViewModel : class, IMvxViewModel
    {
        public new TViewModel ViewModel { get => base.ViewModel as TViewModel; set => base.ViewModel = value; }
    }

    public class MvxTabbedPage : TabbedPage, IMvxPage
    {
        public IMvxViewModel ViewModel { get => BindingContext as IMvxViewModel; set => BindingContext = value; }

        protected override void OnAppearing() { base.OnAppearing(); MvxPageLifecycle.Appearing(ViewModel); }

        protected override void OnDisappearing() { base.OnDisappearing(); MvxPageLifecycle.Disappearing(ViewModel); }
    }

    public class MvxTabbedPage<TViewModel> : MvxTabbedPage, IMvxPage<TViewModel> where TViewModel : class, IMvxViewModel
    {
        public new TViewModel ViewModel { get => base.ViewModel as TViewModel; set => base.ViewModel = value; }
    }

    /// <summary>Its view model has no lifecycle hooks to call.</summary>
    public class MvxMasterDetailPage : FlyoutPage, IMvxPage
    {
        public IMvxViewModel ViewModel { get => BindingContext as IMvxViewModel; set => BindingContext = value; }
    }

    public class MvxMasterDetailPage<TViewModel> : MvxMasterDetailPage, IMvxPage<TViewModel> where TViewModel : class, IMvxViewModel
    {
    }
}
