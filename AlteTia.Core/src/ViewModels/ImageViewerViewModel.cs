/*
 * Shows one image with an optional caption and closes itself through the navigation service.
 * Values arrive either through Prepare, which takes an (image, caption) tuple and stores both as
 * given, or through Init, which runs a non-empty caption through the Base64Decode extension first.
 */
using MvvmCross.Commands;
using MvvmCross.Navigation;
using MvvmCross.ViewModels;
using AlteTia.Core.Extensions;

namespace AlteTia.Core.ViewModels
{
    public class ImageViewerViewModel : MvxViewModel<(string image, string caption)>
    {
        public string Image
        {
            get => _image;
            private set
            {
                // The ordinal comparison returns early when the value is unchanged, so no change
                // notification is raised.
                if (string.Equals(_image, value, System.StringComparison.Ordinal))
                {
                    return;
                }
                _image = value;
                RaisePropertyChanged(() => Image);
            }
        }

        public string Caption
        {
            get => _caption;
            private set
            {
                if (string.Equals(_caption, value, System.StringComparison.Ordinal))
                {
                    return;
                }
                _caption = value;
                // HasCaption is computed from Caption, so it is notified too. Both notifications
                // come after the field is set, so listeners read the new value.
                RaisePropertyChanged(() => HasCaption);
                RaisePropertyChanged(() => Caption);
            }
        }
        public bool HasCaption => !string.IsNullOrEmpty(Caption);
        public MvxAsyncCommand CloseCommand { get; }

        private string _image;
        private string _caption;

        public ImageViewerViewModel(IMvxNavigationService navigationService)
        {
            CloseCommand = new MvxAsyncCommand(async () =>
            {
                await navigationService.Close(this);
            });
        }

        public void Init(string image, string caption)
        {
            Image = image;
            // A null or empty caption leaves Caption untouched and is never passed to
            // Base64Decode.
            if (!string.IsNullOrEmpty(caption))
            {
                Caption = caption.Base64Decode();
            }
        }

        public override void Prepare((string image, string caption) parameter)
        {
            Image = parameter.image;
            Caption = parameter.caption;
        }
    }
}
