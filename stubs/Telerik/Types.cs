// Stand-in for Telerik UI for Blazor's enums and Telerik.DataSource.Extensions.CollectionExtensions.
namespace Telerik.Blazor
{
    public enum ButtonType { Submit, Button, Link }

    public enum CalendarView { Month, Year }

    /// <summary>
    /// Telerik also defines Before, After and Both.
    /// </summary>
    public enum SliderTickPosition { None }
}

namespace Telerik.DataSource.Extensions
{
    public static class CollectionExtensions
    {
        public static void AddRange<T>(this ICollection<T> collection, IEnumerable<T> items)
        {
            foreach (T item in items)
            {
                collection.Add(item);
            }
        }
    }
}
