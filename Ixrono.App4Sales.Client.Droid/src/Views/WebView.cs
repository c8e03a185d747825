/*
 * Activity that shows a page in a WebView, driven by the Url property that the binding set fills
 * from WebViewModel.Url. Each time the URL changes, the WebView is looked up and configured again,
 * and the new address is loaded.
 */
using MvvmCross;
using MvvmCross.Binding.BindingContext;
using Ixrono.App4Sales.Client.Core.ViewModels;
using Ixrono.App4Sales.Client.Droid.Extensions;
using Ixrono.MvvmcrossEx.Models;
using Android.Content.PM;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Util;
using Android.Widget;
using Android.Webkit;

using Android.App;

namespace Ixrono.App4Sales.Client.Droid.Views
{
    [Activity]
    public class WebView : ViewBase<WebView, WebViewModel, string, bool>
    {
        private string _url;

        public WebView() : base(Resource.Layout.WebView)
        {

        }

        public string Url
        {
            get => _url;
            set
            {
                _url = value;

                // This runs from the binding applied in OnCreate after base.OnCreate, so ViewModel
                // is available here. A local path such as /data/a b.pdf is passed as
                // %2Fdata%2Fa%20b.pdf.
                var webView = CreateWebView();

                // Local files are handed as an encoded query parameter to the bundled PDF viewer
                // page. Remote URLs load directly.
                if (ViewModel.IsLocalFile)
                    webView.LoadUrl("file:///android_asset/PdfViewer/index.html?file=" + System.Uri.EscapeDataString(_url));
                else
                    webView.LoadUrl(_url);
            }
        }

        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);

            var bindingSet = this.CreateBindingSet<WebView, WebViewModel>();

            bindingSet.Bind(this).For(v => v.Url).To(vm => vm.Url);

            bindingSet.Apply();
        }

        private Android.Webkit.WebView CreateWebView()
        {
            var webView = FindViewById<Android.Webkit.WebView>(Resource.Id.webView);
            // JavaScript is on, file-URL pages may read other file URLs but not content from other
            // origins, and built-in zoom is enabled.
            webView.Settings.JavaScriptEnabled = true;
            webView.Settings.AllowFileAccessFromFileURLs = true;
            webView.Settings.AllowUniversalAccessFromFileURLs = false;
            webView.Settings.BuiltInZoomControls = true;

            webView.SetWebChromeClient(new WebChromeClient());

            return webView;
        }
    }
}
