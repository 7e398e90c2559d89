// Stand-in for Syncfusion's data extensions (no registry serves them): only the members this project uses.
using System.Collections.ObjectModel;

namespace Syncfusion.Data.Extensions;

public static class EnumerableExtensions
{
    /// <summary>A new observable collection holding the items in their order.</summary>
    public static ObservableCollection<T> ToObservableCollection<T>(this IEnumerable<T> source) => new ObservableCollection<T>(source);
}
