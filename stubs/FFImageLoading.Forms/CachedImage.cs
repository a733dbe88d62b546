// Stand-in for FFImageLoading.Forms: CachedImage is a plain Xamarin.Forms view holding its source; nothing is
// downloaded, cached or drawn.
using System.Collections.Generic;
using Xamarin.Forms;

namespace FFImageLoading
{
    public class ImageService
    {
        public static ImageService Instance { get; } = new ImageService();

        /// <summary>
        /// This body is empty, so no cache is cleared, whereas FFImageLoading's
        /// InvalidateMemoryCache empties the in-memory image cache.
        /// </summary>
        public void InvalidateMemoryCache() { }
    }
}

namespace FFImageLoading.Work
{
    public interface ITransformation { }
}

namespace FFImageLoading.Forms
{
    public interface ICacheKeyFactory
    {
        string GetKey(ImageSource imageSource, object bindingContext);
    }

    public class CachedImage : View
    {
        public static readonly BindableProperty SourceProperty = BindableProperty.Create(nameof(Source), typeof(ImageSource), typeof(CachedImage));
        public static readonly BindableProperty DownsampleToViewSizeProperty = BindableProperty.Create(nameof(DownsampleToViewSize), typeof(bool), typeof(CachedImage), false);
        public static readonly BindableProperty AspectProperty = BindableProperty.Create(nameof(Aspect), typeof(Aspect), typeof(CachedImage), Aspect.AspectFit);

        [TypeConverter(typeof(ImageSourceConverter))]
        public ImageSource Source { get => (ImageSource)GetValue(SourceProperty); set => SetValue(SourceProperty, value); }

        public bool DownsampleToViewSize { get => (bool)GetValue(DownsampleToViewSizeProperty); set => SetValue(DownsampleToViewSizeProperty, value); }

        public Aspect Aspect { get => (Aspect)GetValue(AspectProperty); set => SetValue(AspectProperty, value); }

        public ICacheKeyFactory CacheKeyFactory { get; set; }

        public List<Work.ITransformation> Transformations { get; set; } = new List<Work.ITransformation>();
    }
}

namespace FFImageLoading.Forms.Platform
{
    public static class CachedImageRenderer
    {
        /// <summary>
        /// This does nothing, whereas the library's Init sets up the platform renderer for
        /// CachedImage.
        /// </summary>
        public static void Init(bool? enableFastRenderer) { }
    }
}
