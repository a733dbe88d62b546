/*
 * Builds the visual tree for one map search result: a grid with an icon spanning both rows on the
 * left and a bold name above a smaller description on the right. Tapping the row runs a command
 * taken from the binding context of the element named SearchResultGrid, with the row's own item as
 * the parameter. Markup extensions are resolved by hand, through service providers that combine
 * the element being built with parentValues.
 */
using System;
using System.Reflection;
using AlteTia.Core.Controls;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Xaml;
using Xamarin.Forms.Xaml.Internals;

namespace AlteTia.Core.Pages
{
    public partial class MapPage
    {
        private sealed partial class SearchResultTemplateLoader
        {
            /// <summary>
            /// Must be set before LoadDataTemplate runs, because CreateServiceProvider reads its
            /// Length and copies from it.
            /// </summary>
            internal object[] parentValues;

            internal object LoadDataTemplate()
            {
                var grid = new Grid
                {
                    Margin = new Thickness(8),
                    RowSpacing = 0,
                    ColumnSpacing = 12
                };
                // The grid's own name scope is passed into every service provider built below.
                var nameScope = new NameScope();
                NameScope.SetNameScope(grid, nameScope);

                var tapGesture = new TapGestureRecognizer();
                // Binding.Source is named as the target property. The resolved element then
                // becomes the binding source, so the command path reads that element's
                // BindingContext rather than the row's item.
                object searchResultGrid = ((IMarkupExtension)new ReferenceExtension { Name = "SearchResultGrid" })
                    .ProvideValue(CreateServiceProvider(nameScope, typeof(Binding).GetRuntimeProperty(nameof(Binding.Source)), tapGesture, grid));
                tapGesture.SetBinding(TapGestureRecognizer.CommandProperty,
                    new Binding("BindingContext.SelectSearchResultCommand", source: searchResultGrid));
                // The "." path passes the row's whole binding context as the command parameter.
                tapGesture.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding("."));
                grid.GestureRecognizers.Add(tapGesture);

                grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
                grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });

                var image = new EmbeddedResourceImage();
                Grid.SetRow(image, 0);
                Grid.SetColumn(image, 0);
                Grid.SetRowSpan(image, 2);
                // The converter is fetched by resource key, and the cast throws if the resource is
                // not an IValueConverter.
                var converter = (IValueConverter)((IMarkupExtension)new StaticResourceExtension { Key = "MapEntryToEmbeddedResourceTypePathConverter" })
                    .ProvideValue(CreateServiceProvider(nameScope, typeof(Binding).GetRuntimeProperty(nameof(Binding.Converter)), image, grid));
                // The converter turns the row's item into the resource path for the icon.
                image.SetBinding(EmbeddedResourceImage.EmbeddedResourcePathProperty, new Binding(".", converter: converter));
                image.ResolveImageType = true;
                image.WidthRequest = 32;
                image.HeightRequest = 32;
                image.VerticalOptions = LayoutOptions.Center;
                grid.Children.Add(image);

                var nameLabel = new Label();
                Grid.SetRow(nameLabel, 0);
                Grid.SetColumn(nameLabel, 1);
                nameLabel.SetBinding(Label.TextProperty, "DisplayName");
                nameLabel.FontSize = Device.GetNamedSize(NamedSize.Default, typeof(Label));
                nameLabel.FontAttributes = FontAttributes.Bold;
                nameLabel.LineBreakMode = LineBreakMode.TailTruncation;
                nameLabel.VerticalOptions = LayoutOptions.Center;
                grid.Children.Add(nameLabel);

                var descriptionLabel = new Label();
                Grid.SetRow(descriptionLabel, 1);
                Grid.SetColumn(descriptionLabel, 1);
                descriptionLabel.SetBinding(Label.TextProperty, "Description");
                descriptionLabel.FontSize = Device.GetNamedSize(NamedSize.Micro, typeof(Label));
                // A dynamic resource makes the colour follow later changes to the LightTextColor
                // resource.
                descriptionLabel.SetDynamicResource(Label.TextColorProperty, "LightTextColor");
                descriptionLabel.LineBreakMode = LineBreakMode.TailTruncation;
                grid.Children.Add(descriptionLabel);

                return grid;
            }

            private IServiceProvider CreateServiceProvider(INameScope nameScope, object targetProperty, params object[] targets)
            {
                // The nearest objects come first. With targets (image, grid) and two parent
                // values, the array is image, grid, parent0, parent1.
                var objectAndParents = new object[targets.Length + parentValues.Length];
                Array.Copy(targets, 0, objectAndParents, 0, targets.Length);
                Array.Copy(parentValues, 0, objectAndParents, targets.Length, parentValues.Length);

                var valueTarget = new SimpleValueTargetProvider(objectAndParents, targetProperty, nameScope);
                var serviceProvider = new XamlServiceProvider();
                // The same provider object answers both the value-target and reference lookups.
                serviceProvider.Add(typeof(IProvideValueTarget), valueTarget);
                serviceProvider.Add(typeof(IReferenceProvider), valueTarget);
                return serviceProvider;
            }
        }
    }
}
