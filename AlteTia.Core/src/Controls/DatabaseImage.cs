/*
 * Shows images stored in an image database, named by the bindable DatabaseSource string. A change
 * to that name waits briefly for layout, then looks up the entry off the UI thread. The result
 * goes back to the main thread, which sets a stream source and a HeightRequest from the entry's
 * size. If the source is missing or empty, the image is cleared instead. A custom cache key
 * factory keys the image cache by the entry name stored in the source's ClassId.
 */
using System;
using System.Threading.Tasks;
using FFImageLoading;
using FFImageLoading.Forms;
using FFImageLoading.Transformations;
using MvvmCross;
using AlteTia.Core.Model.Data;
using AlteTia.Core.Repositories;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace AlteTia.Core.Controls
{
    public class DatabaseImage : CachedImage
    {
        /// <summary>
        /// The default of -1 means no forced height. Only values above zero replace the computed
        /// height.
        /// </summary>
        public static readonly BindableProperty ForcedImageHeightProperty = BindableProperty.Create(
            nameof(ForcedImageHeight), typeof(double), typeof(DatabaseImage), -1d);

        public static readonly BindableProperty DatabaseSourceProperty = BindableProperty.Create(
            nameof(DatabaseSource), typeof(string), typeof(DatabaseImage), propertyChanged: DatabaseSourceChanged);

        /// <summary>
        /// A plain field, not a bindable property, so it can't be bound. It is read only when a
        /// lookup ends with no image.
        /// </summary>
        bool resetImageSizeOnNull;

        public bool ResetImageSizeOnNull
        {
            get => resetImageSizeOnNull;
            set
            {
                if (resetImageSizeOnNull == value) return;
                resetImageSizeOnNull = value;
                OnPropertyChanged();
            }
        }

        public double ForcedImageHeight
        {
            get => (double) GetValue(ForcedImageHeightProperty);
            set
            {
                if (ForcedImageHeight == value) return;
                SetValue(ForcedImageHeightProperty, value);
                OnPropertyChanged();
            }
        }

        public string DatabaseSource
        {
            get => (string) GetValue(DatabaseSourceProperty);
            set
            {
                if (string.Equals(DatabaseSource, value, StringComparison.Ordinal)) return;
                SetValue(DatabaseSourceProperty, value);
                OnPropertyChanged();
            }
        }

        public DatabaseImage()
        {
            // Sets a cache key factory to allow imageas to be loaded in repeatedly from their path in the cache
            CacheKeyFactory = new CustomCacheKeyFactory();
        }

        // Cache Key Factory for cached images
        private class CustomCacheKeyFactory : ICacheKeyFactory
        {
            /// <summary>
            /// DatabaseSourceChanged stores the entry name in ClassId, so the same name maps to the
            /// same cache entry. Every null source shares the one fixed key.
            /// </summary>
            public string GetKey(ImageSource imageSource, object bindingContext)
            {
                if (imageSource == null)
                {
                    return "NULL";
                }

                return imageSource.ClassId;
            }
        }

        /// <summary>
        /// async void: exceptions here are not observed by the caller. Overlapping changes can
        /// finish out of order, so a load whose source is no longer bound is discarded.
        /// </summary>
        private static async void DatabaseSourceChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var image = bindable as DatabaseImage;

            if (image == null)
            {
                return;
            }

            // Awaits for this element to go through the render/measure process
            for (var i = 0; image.Width <= 0 && i < 10; i++)
            {
                await Task.Delay(100);
            }

            // Runs the repository lookup on a worker thread. Every UI change is then posted back
            // through MainThread.
            await Task.Run(() =>
            {
                var targetSource = newValue?.ToString();

                // A whitespace-only name counts as empty and takes the clearing branch below.
                if (!string.IsNullOrEmpty(targetSource?.Trim()))
                {
                    // Searches for the target image
                    var imageData = Mvx.IoCProvider.Resolve<IImageDatabaseRepository>().GetFirstMatchingEntry<ImageEntry>(e => e.Name == targetSource);

                    if (imageData?.Data != null)
                    {
                        MainThread.BeginInvokeOnMainThread(() =>
                        {
                            // Drops the result if DatabaseSource changed while the lookup ran.
                            // Without this, a slower earlier load could overwrite a newer one.
                            if (!string.Equals(image.DatabaseSource, targetSource, StringComparison.Ordinal)) return;
                            // Sets the image to the stream
                            var source = ImageSource.FromStream(() => new System.IO.MemoryStream(imageData.Data));
                            source.ClassId = targetSource;
                            image.Source = source;
                            var height = imageData.Height;
                            var width = imageData.Width;

                            // This resizes the image to fullfil the whole width of the parent. If set, only works if the parent has already been measured.
                            if (image.Width > 0 && image.Width < width)
                            {
                                image.HeightRequest = image.ForcedImageHeight > 0 ? image.ForcedImageHeight : (height / (float) width) * image.Width;
                            }
                            else
                            {
                                // If not, just sets it to the set height
                                image.HeightRequest = image.ForcedImageHeight > 0 ? image.ForcedImageHeight : imageData.Height;
                            }
                        });
                    }
                    else
                    {
                        MainThread.BeginInvokeOnMainThread(() =>
                        {
                            if (!string.Equals(image.DatabaseSource, targetSource, StringComparison.Ordinal)) return;
                            image.Source = null;
                            // The view keeps its last size unless ResetImageSizeOnNull is set, in
                            // which case both size requests become 0.
                            if (image.ResetImageSizeOnNull)
                            {
                                image.HeightRequest = 0;
                                image.WidthRequest = 0;
                            }
                        });
                    }
                }
                else
                {
                    // An empty or null name clears the source right away, without a database
                    // lookup.
                    MainThread.BeginInvokeOnMainThread(() =>
                    {
                        if (!string.Equals(image.DatabaseSource, targetSource, StringComparison.Ordinal)) return;
                        image.Source = null;
                        if (image.ResetImageSizeOnNull)
                        {
                            image.HeightRequest = 0;
                            image.WidthRequest = 0;
                        }
                    });
                }
            }).ConfigureAwait(false);
        }
    }
}
