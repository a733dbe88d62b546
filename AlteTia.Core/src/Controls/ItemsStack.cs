/*
 * Keeps a stack's children in step with a collection, making one view per item from the template.
 * Setting ItemsSource moves the CollectionChanged subscription from the old collection to the new
 * one. Any change to the source, the template or the collection's contents triggers a full rebuild
 * that discards every existing child.
 */
using System.Collections;
using System.Collections.Specialized;
using Xamarin.Forms;

namespace AlteTia.Core.Controls
{
    /// <summary>
    /// StackLayout with one child per item of ItemsSource, built from ItemTemplate with the item as
    /// binding context; rebuilt when the source, the template or the source's items change.
    /// </summary>
    public class ItemsStack : StackLayout
    {
        public static readonly BindableProperty ItemsSourceProperty = BindableProperty.Create(nameof(ItemsSource), typeof(IEnumerable), typeof(ItemsStack), null,
            propertyChanged: (b, o, n) =>
            {
                var stack = (ItemsStack)b;
                // Unsubscribing the old collection stops its later changes from rebuilding this
                // stack after it has been replaced.
                if (o is INotifyCollectionChanged oldItems)
                    oldItems.CollectionChanged -= stack.ItemsChanged;
                if (n is INotifyCollectionChanged newItems)
                    newItems.CollectionChanged += stack.ItemsChanged;
                stack.Build();
            });

        public static readonly BindableProperty ItemTemplateProperty = BindableProperty.Create(nameof(ItemTemplate), typeof(DataTemplate), typeof(ItemsStack), null,
            propertyChanged: (b, o, n) => ((ItemsStack)b).Build());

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

        private void ItemsChanged(object sender, NotifyCollectionChangedEventArgs e) => Build();

        private void Build()
        {
            // Clearing first means a null source or template leaves the stack empty rather than
            // showing stale views.
            Children.Clear();
            if (ItemsSource == null || ItemTemplate == null)
                return;
            foreach (var item in ItemsSource)
            {
                // Template content that is not a View is skipped, so the child count can be lower
                // than the item count.
                if (ItemTemplate.CreateContent() is View view)
                {
                    view.BindingContext = item;
                    Children.Add(view);
                }
            }
        }
    }
}
