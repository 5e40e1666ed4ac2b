/*
 * A ReadOnlyCollection built over the items passed as arguments.
 */
using System.Collections.ObjectModel;

namespace DaldeDor.UI.Descriptors.Dynamic;

internal sealed class TrueReadOnlyCollection<T> : ReadOnlyCollection<T>
{
    public TrueReadOnlyCollection(params T[] list) : base(list) { }
}
