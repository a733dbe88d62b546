/*
 * Indexed read-only collection that raises change notifications; T is covariant, so a collection
 * of derived items converts to one of base items.
 */
using System.Collections.Generic;
using System.Collections.Specialized;

namespace AlteTia.Core.Controls {
  public interface IObservableReadOnlyCollection<out T> : IEnumerable<T>, INotifyCollectionChanged {
    T this[int i] { get; }

    int Count { get; }
  }
}
