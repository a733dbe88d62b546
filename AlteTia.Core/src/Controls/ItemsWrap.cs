using System.Collections;
using Xamarin.Forms;

namespace AlteTia.Core.Controls
{
    /// <summary>
    /// WrapLayout with one child per item of ItemsSource, built from ItemTemplate (or the template a
    /// DataTemplateSelector picks for the item) with the item as binding context.
    /// </summary>
    public class ItemsWrap : WrapLayout
    {
        public static readonly BindableProperty ItemsSourceProperty = BindableLayout.ItemsSourceProperty;

        public static readonly BindableProperty ItemTemplateProperty = BindableProperty.Create(nameof(ItemTemplate), typeof(DataTemplate), typeof(ItemsWrap), null,
            propertyChanged: (b, o, n) =>
            {
                if (n is DataTemplateSelector selector)
                    BindableLayout.SetItemTemplateSelector(b, selector);
                else
                    BindableLayout.SetItemTemplate(b, (DataTemplate)n);
            });

        public IEnumerable ItemsSource
        {
            get => (IEnumerable)GetValue(ItemsSourceProperty);
            set => SetValue(ItemsSourceProperty, value);
        }

        public DataTemplate ItemTemplate
        {
            get => (DataTemplate)GetValue(ItemTemplateProperty);
            set => SetValue(ItemTemplateProperty, value);
        }
    }
}
