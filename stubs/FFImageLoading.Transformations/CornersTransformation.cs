// Stand-in for FFImageLoading.Transformations: the corner settings are kept; nothing is drawn.
using FFImageLoading.Work;

namespace FFImageLoading.Transformations
{
    public enum CornerTransformType { AllRounded }

    public class CornersTransformation : ITransformation
    {
        public CornerTransformType CornersTransformType { get; set; }
        public double TopLeftCornerSize { get; set; }
        public double TopRightCornerSize { get; set; }
        public double BottomLeftCornerSize { get; set; }
        public double BottomRightCornerSize { get; set; }
    }
}
