// Stand-in for Telerik UI for Blazor's TelerikTileLayout, TileLayoutItem, TelerikCard, CardBody, CardImage and
// CardFooter: plain divs (a CSS grid of Columns for the tile layout).
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace Telerik.Blazor.Components
{
    public class TelerikTileLayout : ComponentBase
    {
        [Parameter] public int Columns { get; set; } = 1;
        /// <summary>
        /// Resizable and Reorderable are accepted but ignored here; Telerik's tile layout lets
        /// users resize and drag tiles when they are set.
        /// </summary>
        [Parameter] public bool Resizable { get; set; }
        [Parameter] public bool Reorderable { get; set; }
        [Parameter] public string Class { get; set; }
        [Parameter] public RenderFragment TileLayoutItems { get; set; }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", $"k-tilelayout {Class}");
            builder.AddAttribute(2, "style", $"display:grid;gap:1rem;grid-template-columns:repeat({Columns},minmax(0,1fr))");
            builder.AddContent(3, TileLayoutItems);
            builder.CloseElement();
        }
    }

    public class TileLayoutItem : ComponentBase
    {
        [Parameter] public string Class { get; set; }
        [Parameter] public RenderFragment HeaderTemplate { get; set; }
        [Parameter] public RenderFragment Content { get; set; }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", $"k-tilelayout-item {Class}");
            builder.OpenElement(2, "div");
            builder.AddAttribute(3, "class", "k-tilelayout-item-header");
            builder.AddContent(4, HeaderTemplate);
            builder.CloseElement();
            builder.OpenElement(5, "div");
            builder.AddAttribute(6, "class", "k-tilelayout-item-body");
            builder.AddContent(7, Content);
            builder.CloseElement();
            builder.CloseElement();
        }
    }

    public class TelerikCard : ComponentBase
    {
        [Parameter] public string Width { get; set; }
        [Parameter] public RenderFragment ChildContent { get; set; }

        protected override void BuildRenderTree(RenderTreeBuilder builder) => CardPart.Render(builder, "k-card", ChildContent, Width == null ? null : $"width:{Width}");
    }

    public class CardBody : ComponentBase
    {
        [Parameter] public RenderFragment ChildContent { get; set; }

        protected override void BuildRenderTree(RenderTreeBuilder builder) => CardPart.Render(builder, "k-card-body", ChildContent);
    }

    public class CardFooter : ComponentBase
    {
        [Parameter] public RenderFragment ChildContent { get; set; }

        protected override void BuildRenderTree(RenderTreeBuilder builder) => CardPart.Render(builder, "k-card-footer", ChildContent);
    }

    public class CardImage : ComponentBase
    {
        [Parameter] public string Class { get; set; }
        [Parameter] public string Src { get; set; }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "img");
            builder.AddAttribute(1, "class", $"k-card-image {Class}");
            builder.AddAttribute(2, "src", Src);
            builder.CloseElement();
        }
    }

    internal static class CardPart
    {
        public static void Render(RenderTreeBuilder builder, string cssClass, RenderFragment content, string style = null)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", cssClass);
            builder.AddAttribute(2, "style", style);
            builder.AddContent(3, content);
            builder.CloseElement();
        }
    }
}
