using System;

namespace Ixrono.App4Sales.Client.Core.ViewModels
{
    /// <summary>
    /// Shows a web page, or a PDF file of the device.
    /// </summary>
    public class WebViewModel : A4SViewModelBase<string>
    {
        private string _url;

        public string Url { get => _url; set => SetProperty(() => Url, ref _url, value); }

        public bool IsLocalFile => !Uri.TryCreate(Url, UriKind.Absolute, out var uri) || uri.IsFile;

        public override void Prepare(string parameter)
        {
            Url = parameter;
        }
    }
}
