/*
 * Bundles a callback that hands a result back with optional input data: the generic base holds
 * only the result action, and the two subclasses add one value or a primary and secondary value.
 * All members stay settable after construction, and the types themselves never invoke the action.
 */
using System;

 namespace AlteTia.Core.ViewModels.Container
{
	public class NavigationContainer<TData, TResult> : NavigationContainer<TResult>
	{
		public TData Data { get; set; }

		public NavigationContainer(TData data, Action<TResult> resultAction)
			: base(resultAction)
		{
			Data = data;
		}
	}

	public class NavigationContainer<TDataPrimary, TDataSecondary, TResult> : NavigationContainer<TResult>
	{
		public TDataPrimary Primary { get; set; }

		public TDataSecondary Secondary { get; set; }

		public NavigationContainer(TDataPrimary primary, TDataSecondary secondary, Action<TResult> resultAction)
			: base(resultAction)
		{
			Primary = primary;
			Secondary = secondary;
		}
	}

	public class NavigationContainer<TResult>
	{
		public Action<TResult> ResultAction { get; set; }

		/// <summary>
		/// The action is stored as given; nothing here checks it for null, so callers invoking
		/// ResultAction must.
		/// </summary>
		public NavigationContainer(Action<TResult> resultAction) => ResultAction = resultAction;
	}
}
