/*
 * Declares an MvvmCross view model with an empty constructor and no state.
 */
using MvvmCross.ViewModels;

namespace AlteTia.Core.ViewModels
{
    public class MasterDetailViewModel : MvxViewModel
    {
        public MasterDetailViewModel()
        {

        }
    }
}
