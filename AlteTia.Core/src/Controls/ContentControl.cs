/*
 * Shows a view built from a bindable DataTemplate: each time ContentTemplate changes, the change
 * callback builds new content from the template and puts it in Content, and a null template
 * empties the control. Content set directly stays only until the template changes again.
 */
using Xamarin.Forms;

namespace AlteTia.Core.Controls
{
    public class ContentControl : ContentView
    {
        public static readonly BindableProperty ContentTemplateProperty =
            BindableProperty.Create<ContentControl, DataTemplate>(x => x.ContentTemplate, null, BindingMode.OneWay, null,
                                                                  OnContentTemplateChanged);

        static void OnContentTemplateChanged(BindableObject bindable, object oldvalue, object newvalue)
        {
            if (!(bindable is ContentControl control))
            {
                return;
            }
            var template = control.ContentTemplate;

            if (template != null)
            {
                // The template must produce a View. Any other cell or object makes this cast
                // throw. Each change builds a fresh instance, so old content is dropped rather
                // than reused.
                var content = (View)template.CreateContent();
                control.Content = content;
            }
            else
            {
                control.Content = null;
            }
        }

        public DataTemplate ContentTemplate
        {
            get => (DataTemplate)GetValue(ContentTemplateProperty);
            set
            {
                if (Equals(ContentTemplate, value))
                {
                    return;
                }
                SetValue(ContentTemplateProperty, value);
                OnPropertyChanged();
            }
        }
    }
}
