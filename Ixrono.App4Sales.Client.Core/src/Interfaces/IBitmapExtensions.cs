/*
 * Checks whether an image at a URL fits the screen width after a margin, and computes a fitted
 * size for it.
 */
using System.Drawing;

namespace Ixrono.App4Sales.Client.Core.Interfaces
{
    public interface IBitmapExtensions
    {
        bool ImageWidthFitsOnScreen(string url, int screenMarginDp);
        Size ImageFitToScreen(string url, int screenMarginDp);
    }
}
