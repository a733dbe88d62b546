/*
 * A menu-row cell that exposes image source, text, detail, text color and detail color as bindable
 * properties, and copies each new value into the named child elements built by InitializeComponent
 * (CellImage, TextLabel, DetailLabel, CellContent). Each property-changed callback checks that its
 * target child exists first, so a value that changes while that child is null is not applied. The
 * constructor resolves IDeviceInfoService from the MvvmCross container and recomputes the padding
 * of CellContent whenever the service reports changed device margins and whenever the cell
 * appears.
 */
using MvvmCross;
using MvvmCross.Forms.Views;
using AlteTia.Core.Services;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace AlteTia.Core.Controls
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MainMenuViewCell : ViewCell
    {
        /// <summary>
        /// Resolved once in the constructor; UpdateCellPaddings calls it on every padding refresh.
        /// </summary>
        protected readonly IDeviceInfoService deviceInfoService;

        /// <summary>
        /// Bindings write through SetValue, not the CLR setter, so OnImageSourceChanged is what
        /// updates the image. Bindable-property callbacks fire only when the stored value changes.
        /// </summary>
        public static readonly BindableProperty ImageSourceProperty = BindableProperty.Create(nameof(ImageSource), typeof(string), typeof(MainMenuViewCell), defaultValue: null, defaultBindingMode: BindingMode.OneWay, propertyChanged: OnImageSourceChanged);
        public string ImageSource
        {
            get { return (string)GetValue(ImageSourceProperty); }
            set
            {
                // Skips an unchanged value, so OnPropertyChanged is not raised twice for the same
                // string.
                if (string.Equals(ImageSource, value)) return;
                SetValue(ImageSourceProperty, value);
                OnPropertyChanged(nameof(ImageSource));
            }
        }

        public static readonly BindableProperty TextProperty = BindableProperty.Create(nameof(Text), typeof(string), typeof(MainMenuViewCell), defaultValue: null, defaultBindingMode: BindingMode.OneWay, propertyChanged: OnTextChanged);
        public string Text
        {
            get { return (string)GetValue(TextProperty); }
            set
            {
                if (string.Equals(Text, value)) return;
                SetValue(TextProperty, value);
                OnPropertyChanged(nameof(Text));
            }
        }

        public static readonly BindableProperty DetailProperty = BindableProperty.Create(nameof(Detail), typeof(string), typeof(MainMenuViewCell), defaultValue: null, defaultBindingMode: BindingMode.OneWay, propertyChanged: OnDetailChanged);
        public string Detail
        {
            get { return (string)GetValue(DetailProperty); }
            set
            {
                if (string.Equals(Detail, value)) return;
                SetValue(DetailProperty, value);
                OnPropertyChanged(nameof(Detail));
            }
        }

        /// <summary>
        /// The callback does not run for the default Black, so the children keep their XAML colors
        /// until a different value is set.
        /// </summary>
        public static readonly BindableProperty TextColorProperty = BindableProperty.Create(nameof(TextColor), typeof(Color), typeof(MainMenuViewCell), defaultValue: Color.Black, defaultBindingMode: BindingMode.OneWay, propertyChanged: OnTextColorChanged);
        public Color TextColor
        {
            get => (Color)GetValue(TextColorProperty);
            set
            {
                if (TextColor == value) return;
                SetValue(TextColorProperty, value);
                OnPropertyChanged(nameof(TextColor));
            }
        }

        public static readonly BindableProperty DetailColorProperty = BindableProperty.Create(nameof(DetailColor), typeof(Color), typeof(MainMenuViewCell), defaultValue: Color.Gray, defaultBindingMode: BindingMode.OneWay, propertyChanged: OnDetailColorChanged);
        public Color DetailColor
        {
            get => (Color)GetValue(DetailColorProperty);
            set
            {
                if (DetailColor == value) return;
                SetValue(DetailColorProperty, value);
                OnPropertyChanged(nameof(DetailColor));
            }
        }

        public MainMenuViewCell()
        {
            // Must run before anything touches CellContent or the labels, because it creates those
            // named elements.
            this.InitializeComponent();

            deviceInfoService = Mvx.IoCProvider.Resolve<IDeviceInfoService>();
            // The handler stays attached to the service for as long as the service keeps it.
            deviceInfoService.DeviceMarginsChanged += (a, c) => { UpdateCellPaddings(); };
            // Appearing reapplies the padding each time the cell is shown.
            this.Appearing += (a, c) => { UpdateCellPaddings(); };
        }

        protected virtual void UpdateCellPaddings()
        {
            // Without the content element there is nothing to pad.
            if (CellContent is null) return;
            // Zero is kept on any platform not matched below.
            Thickness newMargin = new Thickness(0);

            switch (Device.RuntimePlatform)
            {
                case Device.iOS:
                    newMargin = new Thickness(15, 0);
                    break;
                case Device.Android:
                    // For example, on Android the content gets 17 on the left, 5 on the right and
                    // 0 on top and bottom.
                    newMargin = new Thickness(17, 0, 5, 0);
                    break;
                case Device.UWP:
                    newMargin = new Thickness(0, 0, 5, 0);
                    break;
            }


            deviceInfoService.GetDeviceMargins();

            CellContent.Padding = newMargin;
        }

        static void OnImageSourceChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var control = bindable as MainMenuViewCell;
            if (!(control is MainMenuViewCell) || control.CellImage is null) return;
            // A null or empty source is ignored, so the image keeps its previous source.
            if (!string.IsNullOrEmpty(newValue?.ToString()))
            {
                control.CellImage.Source = newValue.ToString();
            }
        }

        static void OnTextChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var control = bindable as MainMenuViewCell;
            if (!(control is MainMenuViewCell) || control.TextLabel is null) return;
            // Null clears the label text.
            control.TextLabel.Text = newValue?.ToString();
        }

        static void OnDetailChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var control = bindable as MainMenuViewCell;
            if (!(control is MainMenuViewCell) || control.DetailLabel is null) return;
            control.DetailLabel.Text = newValue?.ToString();
            // Hides the detail label when the detail is null or empty, so a row without detail
            // shows only its main text.
            control.DetailLabel.IsVisible = !string.IsNullOrEmpty(control.DetailLabel.Text);
        }

        static void OnTextColorChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var control = bindable as MainMenuViewCell;
            // Values that are not a Color leave both children unchanged.
            if (!(control is MainMenuViewCell) || !(newValue is Color)) return;
            Color newColor = (Color)newValue;
            // The text color tints the image foreground as well as the main label, so icon and
            // text match.
            if (control.CellImage != null) control.CellImage.Foreground = newColor;
            if (control.TextLabel != null) control.TextLabel.TextColor = newColor;
        }

        static void OnDetailColorChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var control = bindable as MainMenuViewCell;
            if (!(control is MainMenuViewCell) || !(newValue is Color)) return;
            Color newColor = (Color)newValue;
            // The detail color affects only the detail label.
            if (control.DetailLabel != null) control.DetailLabel.TextColor = newColor;
        }
    }
}
