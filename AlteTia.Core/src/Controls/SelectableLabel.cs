/*
 * A View that carries text styling as four bindable properties, so each can be bound or set in
 * XAML. Each wrapper ignores a value equal to the current one; otherwise it stores the value and
 * raises a change notification named after the property.
 */
using System;
using Xamarin.Forms;

namespace AlteTia.Core.Controls {
    public class SelectableLabel : View {
        /// <summary>
        /// The defaults are no text, black text, no font attributes and a font size of -1.
        /// </summary>
        public static readonly BindableProperty TextProperty = BindableProperty.Create ("Text", typeof(string), typeof(SelectableLabel), null),
        TextColorProperty = BindableProperty.Create ("TextColor", typeof (Color), typeof(SelectableLabel), Color.Black),
        FontAttributesProperty = BindableProperty.Create ("FontAttributes", typeof (FontAttributes), typeof(SelectableLabel), FontAttributes.None),
        FontSizeProperty = BindableProperty.Create ("FontSize", typeof (double), typeof(SelectableLabel), -1d);
        public string Text {
            get => (string)GetValue(TextProperty);
            set {
                // The comparison is ordinal, so a change in letter case alone counts as a new
                // value, while two nulls count as equal.
                if (string.Equals (Text, value, StringComparison.Ordinal)) return;
                SetValue (TextProperty, value); OnPropertyChanged ();
            }
        }
        public Color TextColor {
            get => (Color)GetValue(TextColorProperty);
            set {
                if (TextColor == value) return;
                SetValue(TextColorProperty, value); OnPropertyChanged ();
            }
        }
        public FontAttributes FontAttributes {
            get => (FontAttributes)GetValue(FontAttributesProperty);
            set {
                if (FontAttributes == value) return;
                SetValue(FontAttributesProperty, value); OnPropertyChanged ();
            }
        }
        /// <summary>
        /// Lets XAML give the size as a string, which the converter turns into a double.
        /// </summary>
        [TypeConverter (typeof (FontSizeConverter))]
        public double FontSize {
            get => (double)GetValue(FontSizeProperty);
            set {
                if (FontSize == value) return;
                SetValue(FontSizeProperty, value); OnPropertyChanged ();
            }
        }
    }
}
