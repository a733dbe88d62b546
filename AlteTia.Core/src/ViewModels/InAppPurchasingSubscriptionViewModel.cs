/*
 * Subscription store tab: it takes the host's subscription products, groups them into plans by
 * Metadata.SubscriptionGrouping and lets the user pick one billing period per plan with radio
 * buttons. Prepare builds the plans once the host is known, and every later purchase-state update
 * rebuilds them, which resets each plan's choice to its first period. Subscribing buys the chosen
 * period through the inherited PurchaseCommand. The remaining commands toggle the info popup, open
 * the platform's subscription management, or close the popup and open a legal text.
 */
using System;
using System.ComponentModel;
using System.Linq;
using Acr.UserDialogs;
using MvvmCross.Commands;
using MvvmCross.Navigation;
using MvvmCross.Plugin.Messenger;
using AlteTia.Core.DependencyServices;
using AlteTia.Core.Model.Data;
using AlteTia.Core.Resources;
using AlteTia.Core.Services;
using AlteTia.Resources;
using Xamarin.Forms;

namespace AlteTia.Core.ViewModels
{
    /// <summary>
    /// Store tab of the subscriptions: one plan per subscription group, each offering its billing
    /// periods to choose from. The info popup holds the subscription terms and the legal texts.
    /// </summary>
    public class InAppPurchasingSubscriptionViewModel : InAppPurchasingUnlockViewModel
    {
        /// <summary>
        /// Null until Prepare has set the host.
        /// </summary>
        public override PurchasableProduct[] Products => HostViewModel?.SubscriptionProducts;

        public SubscriptionPlan[] Subscriptions { get; private set; }

        /// <summary>
        /// Joins the plans as bold names over their descriptions with HTML breaks; with no plans
        /// yet the result is an empty string.
        /// </summary>
        public string SubscriptionTerms => string.Join("<br /><br />", Subscriptions?.Select(s => $"<b>{s.Name}</b><br />{s.Description}") ?? Array.Empty<string>());

        public bool ShowInfo { get; private set; }

        public MvxAsyncCommand<SubscriptionPlan> SubscribeCommand { get; }
        public MvxCommand<RadioButton> ToggleRadioButtonCommand { get; }
        public MvxCommand ShowInfoCommand { get; }
        public MvxCommand HideInfoCommand { get; }
        public MvxCommand ManageSubscriptionsCommand { get; }
        public MvxAsyncCommand ShowTermsOfServiceCommand { get; }
        public MvxAsyncCommand ShowPrivacyPolicyCommand { get; }

        public InAppPurchasingSubscriptionViewModel(IMvxMessenger messenger, IUserDialogs userDialogs, IInAppPurchaseService purchaseService,
            ICoreService coreService, IMvxNavigationService navigationService)
            : base(messenger, userDialogs, purchaseService)
        {
            // First throws if no period is selected; the plan constructor selects the first one,
            // and plans without periods are filtered out before they reach the view.
            SubscribeCommand = new MvxAsyncCommand<SubscriptionPlan>(plan => PurchaseCommand.ExecuteAsync(plan.Products.First(p => p.IsSelected).Product));
            // Only checks the button, never unchecks it, so tapping an already chosen period keeps
            // it chosen.
            ToggleRadioButtonCommand = new MvxCommand<RadioButton>(radioButton => radioButton.IsChecked = true);
            ShowInfoCommand = new MvxCommand(() => ShowInfo = true);
            HideInfoCommand = new MvxCommand(() => ShowInfo = false);
            ManageSubscriptionsCommand = new MvxCommand(coreService.LaunchManageAppSubscriptions);
            ShowTermsOfServiceCommand = new MvxAsyncCommand(async () =>
            {
                ShowInfo = false;
                // The array holds the page title and the name of the legal text to load.
                await navigationService.Navigate<LegalContentViewModel, string[]>(new[] { AppResources.ViewCell_TermsOfService, "TermsOfService" });
            });
            ShowPrivacyPolicyCommand = new MvxAsyncCommand(async () =>
            {
                ShowInfo = false;
                await navigationService.Navigate<LegalContentViewModel, string[]>(new[] { AppResources.ViewCell_PrivacyPolicy, "PrivacyPolicy" });
            });
        }

        public override void Prepare(InAppPurchasingRootViewModel hostViewModel)
        {
            // Base first, so HostViewModel, and with it Products, is set before the plans are
            // built.
            base.Prepare(hostViewModel);
            PurchaseStatesUpdated();
        }

        /// <summary>
        /// Plans are rebuilt with the new purchase states; each starts with its first period chosen.
        /// </summary>
        protected override void PurchaseStatesUpdated()
        {
            // Raises the Products change before the plans are rebuilt.
            base.PurchaseStatesUpdated();
            // Products keep the host's order within a plan, so the preselected period is the first
            // matching host product: with grouping {g: [m, y]} and host products [y, m], plan g
            // offers y then m. Groups with no matching product are dropped, and a null product
            // list gives no plans.
            Subscriptions = Metadata.SubscriptionGrouping
                .Select(g => new SubscriptionPlan(g.Key, (Products ?? Array.Empty<PurchasableProduct>()).Where(p => g.Value.Contains(p.Identifier)).ToArray()))
                .Where(plan => plan.Products.Any())
                .ToArray();
        }
    }

    /// <summary>
    /// A subscription group; its texts come from PURCHASE_{SHORTID}_NAME, _HEADER, _FEATURES and
    /// _DESCRIPTION. It counts as purchased when one of its periods is.
    /// </summary>
    public class SubscriptionPlan
    {
        public string Identifier { get; }
        /// <summary>
        /// Removes the prefix wherever it occurs; e.g. with prefix P. the identifier P.gold gives
        /// gold, so Name reads PURCHASE_GOLD_NAME.
        /// </summary>
        public string ShortIdentifier => Identifier.Replace(Metadata.INAPPPURCHASE_IDENTIFIER_PREFIX, string.Empty);
        public string Name => GetText("NAME");
        public string Header => GetText("HEADER");
        public string Features => GetText("FEATURES");
        public string Description => GetText("DESCRIPTION");
        public SelectablePurchasableProduct[] Products { get; }
        /// <summary>
        /// True as soon as any one period is purchased.
        /// </summary>
        public bool Purchased => Products.Any(p => p.Product.Purchased);
        public bool NotPurchased => !Purchased;

        public SubscriptionPlan(string identifier, PurchasableProduct[] products)
        {
            Identifier = identifier;
            Products = products.Select(p => new SelectablePurchasableProduct(p)).ToArray();
            // Preselects the first period so SubscribeCommand finds a selected one.
            if (Products.Any())
                Products[0].IsSelected = true;
        }

        /// <summary>
        /// ResourceManager returns null for a missing key, so a plan without a resource text shows
        /// none for that part.
        /// </summary>
        private string GetText(string part) => AppResources.ResourceManager.GetString($"PURCHASE_{ShortIdentifier.ToUpper()}_{part}");
    }

    /// <summary>
    /// A billing period of a plan; selecting it notifies IsSelected (woven).
    /// </summary>
    public class SelectablePurchasableProduct : INotifyPropertyChanged
    {
        public PurchasableProduct Product { get; }
        public bool IsSelected { get; set; }
        public string SelectionText => $"{Product.Name}: {Product.Price}";

        public event PropertyChangedEventHandler PropertyChanged;

        public SelectablePurchasableProduct(PurchasableProduct product)
        {
            Product = product;
        }
    }
}
