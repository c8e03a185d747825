/*
 * Asynchronous scan contract; the returned task yields the scanned result as a string.
 */
using System.Threading.Tasks;

namespace Ixrono.MvvmcrossEx.Plugins
{
    public interface IBarcodeScannerPlugin
    {
        Task<string> Scan();
    }
}
