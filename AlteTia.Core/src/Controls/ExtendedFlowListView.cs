/*
 * Subclasses FlowListView without adding behaviour; both constructors only forward to the base.
 */
using DLToolkit.Forms.Controls;
using Xamarin.Forms;

namespace AlteTia.Core.Controls
{
    /// <summary>
    /// The FlowListView of the list pages.
    /// </summary>
    public class ExtendedFlowListView : FlowListView
    {
        public ExtendedFlowListView()
        {
        }

        /// <summary>
        /// The Parameter attribute lets XAML pass CachingStrategy as this constructor's argument.
        /// </summary>
        public ExtendedFlowListView([Parameter("CachingStrategy")] ListViewCachingStrategy cachingStrategy) : base(cachingStrategy)
        {
        }
    }
}
