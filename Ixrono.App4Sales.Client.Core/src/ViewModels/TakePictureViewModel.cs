using System.Threading.Tasks;

namespace Ixrono.App4Sales.Client.Core.ViewModels
{
    /// <summary>
    /// Takes a picture with the camera and gives it back as base64, or null when none was taken.
    /// </summary>
    public class TakePictureViewModel : A4SViewModelBase<object, string>
    {
        public override void Prepare(object parameter)
        {
        }

        public Task SetResultAndClose(string base64)
        {
            return NavigationService.Close(this, base64);
        }
    }
}
