using MvvmCross.ViewModels;

namespace AlteTia.Core.ViewModels
{
    /// <summary>
    /// Empty screen that gives modal screens opened at start (migration) a root to open on.
    /// </summary>
    public class BlankViewModel : MvxViewModel
    {
    }
}
