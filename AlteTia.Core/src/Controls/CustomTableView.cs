/*
 * A TableView with a bindable separator color that defaults to light gray.
 */
using Xamarin.Forms;

namespace AlteTia.Core.Controls
{
    public class CustomTableView : TableView
    {
        public static BindableProperty SeparatorColorProperty;

        public Color SeparatorColor
        {
            get => (Color)GetValue(SeparatorColorProperty);
            set
            {
                if (SeparatorColor == value)
                {
                    return;
                }

                SetValue(SeparatorColorProperty, value);
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Runs once before the first instance or static access, so SeparatorColorProperty is set
        /// before any GetValue or SetValue call uses it.
        /// </summary>
        static CustomTableView()
        {
            SeparatorColorProperty = BindableProperty.Create(nameof(SeparatorColor), typeof(Color), typeof(CustomTableView), Color.LightGray);
        }
    }
}
