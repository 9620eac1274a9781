// Stand-in for Telerik UI for Blazor's TelerikGrid and GridColumn: a <table> of the Data rows, one cell per
// column from its Template (or its Field's value).
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace Telerik.Blazor.Components
{
    public class TelerikGrid<TItem> : ComponentBase
    {
        private readonly GridColumnCollection columns = new();

        [Parameter] public IEnumerable<TItem> Data { get; set; }
        [Parameter] public string Class { get; set; }
        [Parameter] public RenderFragment GridColumns { get; set; }

        protected override void OnInitialized() => columns.Changed = StateHasChanged;

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", $"k-grid {Class}");
            builder.OpenComponent<CascadingValue<GridColumnCollection>>(2);
            builder.AddComponentParameter(3, "Value", columns);
            builder.AddComponentParameter(4, "IsFixed", true);
            builder.AddComponentParameter(5, "ChildContent", GridColumns);
            builder.CloseComponent();
            builder.OpenElement(6, "table");
            builder.AddAttribute(7, "class", "k-table table");
            builder.OpenElement(8, "thead");
            builder.OpenElement(9, "tr");
            foreach (GridColumn column in columns)
            {
                builder.OpenElement(10, "th");
                builder.AddAttribute(11, "style", column.Width == null ? null : $"width:{column.Width}");
                builder.AddContent(12, column.Title);
                builder.CloseElement();
            }
            builder.CloseElement();
            builder.CloseElement();
            builder.OpenElement(13, "tbody");
            foreach (TItem item in Data ?? Enumerable.Empty<TItem>())
            {
                builder.OpenElement(14, "tr");
                foreach (GridColumn column in columns)
                {
                    builder.OpenElement(15, "td");
                    if (column.Template != null)
                        builder.AddContent(16, column.Template(item));
                    else
                        builder.AddContent(17, item?.GetType().GetProperty(column.Field)?.GetValue(item)?.ToString());
                    builder.CloseElement();
                }
                builder.CloseElement();
            }
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
        }
    }

    internal class GridColumnCollection : List<GridColumn>
    {
        public Action Changed;
    }

    /// <summary>Registers itself with the enclosing grid; renders nothing in place.</summary>
    public class GridColumn : ComponentBase, IDisposable
    {
        [CascadingParameter] private GridColumnCollection Columns { get; set; }
        [Parameter] public string Field { get; set; }
        [Parameter] public string Title { get; set; }
        /// <summary>
        /// FieldType is accepted but unused here; Telerik uses it to type the column's data for
        /// filtering and editing.
        /// </summary>
        [Parameter] public Type FieldType { get; set; }
        [Parameter] public string Width { get; set; }
        [Parameter] public RenderFragment<object> Template { get; set; }

        protected override void OnInitialized()
        {
            Columns.Add(this);
            Columns.Changed();
        }

        public void Dispose()
        {
            Columns.Remove(this);
        }
    }
}
