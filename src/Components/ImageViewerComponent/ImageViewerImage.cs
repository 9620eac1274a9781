/*
 * Holds one image for the image viewer: its bytes, file name, delete flags and display text. It
 * also offers a helper that reads an entire stream into a byte array.
 */
using System;
using System.IO;
using System.Threading.Tasks;
namespace Zenlaria.Lms.App.LoanApplication.UI.Components.ImageViewerComponent
{
    public class ImageViewerImage
    {
        public string ReferenceId { get; set; }
        public byte[] ImageData { get; set; }
        public string FileName { get; set; }
        public bool IsDeleted { get; set; }
        public bool CanDelete { get; set; }
        public string ToolTip { get; set; }
        public string FileUrl { get; set; }
        public string HeaderText { get; set; }
        public string FooterText { get; set; }
        /// <summary>
        /// Returns an empty array for a null or zero-length stream. It rewinds seekable streams so
        /// earlier reads don't cut the result short. It loops because ReadAsync may return fewer
        /// bytes than asked. If the stream ends early, the remaining bytes stay zero: for Length 10
        /// with reads of 6 and then 0, the array holds six data bytes followed by four zeros.
        /// </summary>
        public static async Task<byte[]> StreamToByteArrayAsync(Stream fileStream)
        {
            if (fileStream == null || fileStream.Length <= 0)
            {
                return Array.Empty<byte>();
            }

            if (fileStream.CanSeek)
            {
                fileStream.Seek(0, SeekOrigin.Begin);
            }

            Memory<byte> bs = new byte[fileStream.Length];
            var total = 0;
            while (total < bs.Length)
            {
                var read = await fileStream.ReadAsync(bs.Slice(total));
                if (read == 0)
                {
                    break;
                }
                total += read;
            }
            return bs.ToArray();
        }
    }
}
