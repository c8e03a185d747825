/*
 * Shows a picture screen whose ThumbnailUrls property is bound to the view model's Thumbnails
 * after the layout is set.
 */
using Android.App;
using Android.OS;
using MvvmCross.Binding.BindingContext;
using Ixrono.App4Sales.Client.Core.ViewModels;
using Ixrono.App4Sales.Client.Core.ViewModels.Requests;
using Ixrono.App4Sales.Client.Droid.Extensions;
using System.Collections.Generic;

namespace Ixrono.App4Sales.Client.Droid.Views
{
    [Activity]
    public class PictureView : ViewBase<PictureView, PictureViewModel, PictureViewModelRequest, bool>
    {
        private List<string> _thumbnailUrls;
        public List<string> ThumbnailUrls
        {
            get
            {
                return _thumbnailUrls;
            }
            // Each new list from the binding is stored, and the thumbnails are built again from it
            // with the view model passed to the builder.
            set
            {
                _thumbnailUrls = value;
                this.CreateImageThumbnails(value, ViewModel);
            }
        }

        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
            SetContentView(Resource.Layout.view_picture);

            var set = this.CreateBindingSet<PictureView, PictureViewModel>();
            set.Bind(this).For(v => v.ThumbnailUrls).To(vm => vm.Thumbnails);
            set.Apply();
        }
    }
}
