/*
 * Pairs an ImageViewerImage with a Guid, a prebuilt HTML tag, and image data and URL strings; it
 * has no logic. A MarkupString is rendered as raw HTML, without encoding.
 */
using System;
using Microsoft.AspNetCore.Components;

namespace Zenlaria.Lms.App.LoanApplication.UI.Components.ImageViewerComponent
{
    public class ImageViewerInternalImage
    {
        public Guid Guid { get; set; }
        public MarkupString ImageHtmlTag { get; set; }
        public ImageViewerImage ImageViewerImage { get; set; }
        public string ImageData { get; set; }
        public string ImageUrl { get; set; }
        public string ReferenceId { get; set; }
    }
}
