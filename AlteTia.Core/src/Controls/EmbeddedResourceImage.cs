/*
 * Loads an image from a manifest resource once both a resource path and a type are set. The type
 * picks the assembly that FromResource searches. A change to either bindable property reruns the
 * same callback; if either value is missing, the source is cleared.
 */
using System;
using AlteTia.Resources;
using Xamarin.Forms;

namespace AlteTia.Core.Controls
{
    public class EmbeddedResourceImage : Image
    {
        public static readonly BindableProperty EmbeddedResourcePathProperty = BindableProperty.Create(
            nameof(EmbeddedResourcePath), typeof(string), typeof(EmbeddedResourceImage), propertyChanged: ImportantPropertyChanged);

        public static readonly BindableProperty DissolutionLibraryTypeProperty = BindableProperty.Create(
            nameof(DissolutionLibraryType), typeof(Type), typeof(EmbeddedResourceImage), propertyChanged: ImportantPropertyChanged);

        /// <summary>
        /// A plain field with no change callback. Setting ResolveImageType alone doesn't reload the
        /// image; it only takes effect at the next path or type change.
        /// </summary>
        bool resolveImageType;

        public bool ResolveImageType
        {
            get => resolveImageType;
            set
            {
                if (resolveImageType == value) return;
                resolveImageType = value;
                OnPropertyChanged();
            }
        }

        public string EmbeddedResourcePath
        {
            get => (string) GetValue(EmbeddedResourcePathProperty);
            set
            {
                if (string.Equals(EmbeddedResourcePath, value, StringComparison.Ordinal)) return;
                SetValue(EmbeddedResourcePathProperty, value);
                OnPropertyChanged();

            }
        }

        public Type DissolutionLibraryType
        {
            get => (Type) GetValue(DissolutionLibraryTypeProperty);
            set
            {
                if (DissolutionLibraryType == value) return;
                SetValue(DissolutionLibraryTypeProperty, value);
                OnPropertyChanged();
            }
        }

        static void ImportantPropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            if (!(bindable is EmbeddedResourceImage image))
            {
                return;
            }

            // Either value missing clears Source, so a half-configured control shows nothing
            // instead of a stale image.
            if (string.IsNullOrEmpty(image?.EmbeddedResourcePath) ||
                image.DissolutionLibraryType == null)
            {
                image.Source = null;
                return;
            }

            // With ResolveImageType set, the path first goes through
            // ResourceAccess.GetIconPathForType, and the result is loaded. Otherwise the path is
            // used as it is. The resource name is looked up in the assembly of
            // DissolutionLibraryType.
            image.Source = ImageSource.FromResource(!image.ResolveImageType ? image.EmbeddedResourcePath : ResourceAccess.GetIconPathForType(image.EmbeddedResourcePath),
                                                    image.DissolutionLibraryType);
        }
    }
}
