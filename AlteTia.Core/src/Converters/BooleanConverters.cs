using System;
using System.Collections;
using System.Globalization;
using Xamarin.Forms;

namespace AlteTia.Core.Converters
{
    /// <summary>
    /// Base of the converters that answer a yes/no question about the value; Negate turns the
    /// answer round. One way only.
    /// </summary>
    public abstract class BooleanResultConverter : IValueConverter
    {
        protected virtual bool Negate => false;

        protected abstract bool Check(object value, object parameter);

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture) => Check(value, parameter) != Negate;

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => throw new NotSupportedException();
    }

    /// <summary>
    /// True for a value that is neither null nor an empty string.
    /// </summary>
    public class IsSetToBooleanConverter : BooleanResultConverter
    {
        protected override bool Check(object value, object parameter) => value is string text ? text.Length > 0 : value != null;
    }

    public class IsNotSetToBooleanConverter : IsSetToBooleanConverter
    {
        protected override bool Negate => true;
    }

    /// <summary>
    /// True (visible) for a value with content: not null, not blank text, not an empty list.
    /// </summary>
    public class EmptyToVisibilityConverter : BooleanResultConverter
    {
        protected override bool Check(object value, object parameter) =>
            value is string text ? !string.IsNullOrWhiteSpace(text) : value is IEnumerable items ? items.GetEnumerator().MoveNext() : value != null;
    }

    public class EmptyToNegateVisibilityConverter : EmptyToVisibilityConverter
    {
        protected override bool Negate => true;
    }

    public class NegateBooleanConverter : BooleanResultConverter
    {
        protected override bool Negate => true;

        protected override bool Check(object value, object parameter) => value is bool flag && flag;
    }

    /// <summary>
    /// True (visible) when the bound language code is the parameter's, or without a parameter the
    /// current UI language.
    /// </summary>
    public class LanguageToVisibilityConverter : BooleanResultConverter
    {
        protected override bool Check(object value, object parameter) =>
            string.Equals(value as string, parameter as string ?? CultureInfo.CurrentUICulture.TwoLetterISOLanguageName, StringComparison.OrdinalIgnoreCase);
    }

    /// <summary>
    /// TrueValue for true, FalseValue for anything else.
    /// </summary>
    public class BooleanToObjectConverter : IValueConverter
    {
        public object TrueValue { get; set; }

        public object FalseValue { get; set; }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture) => value is bool flag && flag ? TrueValue : FalseValue;

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => throw new NotSupportedException();
    }
}
