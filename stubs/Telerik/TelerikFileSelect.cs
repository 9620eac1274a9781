// Stand-in for Telerik UI for Blazor's TelerikFileSelect: an <input type=file> (Blazor's InputFile) raising
// OnSelect with the chosen files whose extension and size are allowed.
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;

namespace Telerik.Blazor.Components
{
    public class TelerikFileSelect : ComponentBase
    {
        [Parameter] public List<string> AllowedExtensions { get; set; }
        [Parameter] public int? MinFileSize { get; set; }
        [Parameter] public int? MaxFileSize { get; set; }
        [Parameter] public EventCallback<FileSelectEventArgs> OnSelect { get; set; }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<InputFile>(0);
            builder.AddComponentParameter(1, "OnChange", EventCallback.Factory.Create<InputFileChangeEventArgs>(this, OnChange));
            builder.AddAttribute(2, "multiple", true);
            builder.AddAttribute(3, "accept", AllowedExtensions == null ? null : string.Join(",", AllowedExtensions));
            builder.AddAttribute(4, "class", "k-upload");
            builder.CloseComponent();
        }

        private async Task OnChange(InputFileChangeEventArgs e)
        {
            var args = new FileSelectEventArgs();
            foreach (IBrowserFile file in e.GetMultipleFiles(int.MaxValue))
            {
                string extension = Path.GetExtension(file.Name);
                // Files with a disallowed extension or size are dropped here, while Telerik's
                // FileSelect passes them to OnSelect flagged as invalid.
                if (AllowedExtensions?.Contains(extension, StringComparer.OrdinalIgnoreCase) == false
                    || file.Size < (MinFileSize ?? 0) || file.Size > (MaxFileSize ?? long.MaxValue))
                {
                    continue;
                }
                var stream = new MemoryStream();
                await file.OpenReadStream(file.Size).CopyToAsync(stream);
                stream.Position = 0;
                args.Files.Add(new FileSelectFileInfo { Name = file.Name, Extension = extension, Stream = stream });
            }
            await OnSelect.InvokeAsync(args);
        }
    }

    public class FileSelectEventArgs
    {
        public List<FileSelectFileInfo> Files { get; } = new();
    }

    public class FileSelectFileInfo
    {
        public string Name { get; set; }
        public string Extension { get; set; }
        public Stream Stream { get; set; }
    }
}
