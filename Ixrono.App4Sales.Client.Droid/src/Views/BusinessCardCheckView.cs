/*
 * Activity that shows a captured business card image for checking, with its layout AR_Check passed
 * to the base constructor. After the base OnCreate, the view model's Image bytes are loaded into
 * the card view with Glide, skipping both disk and memory caches so each creation decodes the
 * current bytes. A null Image leaves the view unchanged.
 */
using Android.App;
using Ixrono.App4Sales.Client.Core.ViewModels;
using Ixrono.App4Sales.Client.Droid.Extensions;
using Ixrono.Plugin.Ocr.Shared;
using System.Collections.Generic;
using Com.Bumptech.Glide.Request;
using Com.Bumptech.Glide.Load.Engine;
using Ixrono.App4Sales.Client.Models;

namespace Ixrono.App4Sales.Client.Droid.Views
{
    [Activity]
    public class BusinessCardCheckView : ViewBase<BusinessCardCheckView, BusinessCardCheckViewModel, OcrAnalysisResult, List<OcrValueView>>
    {
        public BusinessCardCheckView() : base(Resource.Layout.AR_Check) { }

        protected override void OnCreate(global::Android.OS.Bundle bundle)
        {
            base.OnCreate(bundle);

            var businessCard = FindViewById<global::Android.Widget.ImageView>(Resource.Id.businesscard_image);

            var requestOptions = new RequestOptions()
                .InvokeDiskCacheStrategy(DiskCacheStrategy.None).SkipMemoryCache(true);

            this.LoadImage(ViewModel.Image, businessCard, requestOptions);
        }
    }
}
