using MvvmCross.ViewModels;
using AlteTia.Core.ViewModels;

// Links (shortcuts, entries' guide column): the query values go to the view model's Init by name,
// e.g. mvx://map/?map=overworld&data=12, mvx://checklist/?list=heartpiece&entry=entrykey,
// mvx://enemies/?kind=Boss&type=goblin, mvx://image/?image=name.png&caption=base64.
[assembly: MvxNavigation(typeof(MapViewModel), @"^mvx://map/?(\?.*)?$")]
[assembly: MvxNavigation(typeof(CollectableRootViewModel), @"^mvx://checklist/?(\?.*)?$")]
[assembly: MvxNavigation(typeof(EnemyRootViewModel), @"^mvx://enemies/?(\?.*)?$")]
[assembly: MvxNavigation(typeof(ImageViewerViewModel), @"^mvx://image/?(\?.*)?$")]
