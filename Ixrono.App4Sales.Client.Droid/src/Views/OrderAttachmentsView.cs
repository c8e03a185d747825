/*
 * Shows an order's attachments as image tiles in a flexbox. The user can add images from the
 * system picker or delete them with a long press. A binding pushes the view model's Attachments
 * into the Attachments property, whose setter redraws every tile from the view model. A picked
 * image is decoded, turned into Base64 and handed to the view model as a new Attachment.
 */
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Widget;
using Com.Google.Android.Flexbox;
using MvvmCross.Binding.BindingContext;
using Ixrono.App4Sales.Client.Core.ViewModels;
using Ixrono.App4Sales.Client.Droid.Controls;
using Ixrono.App4Sales.Client.Droid.Extensions;
using Ixrono.App4Sales.Client.Models;
using Ixrono.MvvmcrossEx.Core.Extensions;
using System;
using System.Collections.Generic;
using System.IO;

namespace Ixrono.App4Sales.Client.Droid.Views
{
    [Activity(Theme = "@style/Theme.TransparentFull")]
    public class OrderAttachmentsView : ViewBase<OrderAttachmentsView, OrderAttachmentsViewModel>
    {
        #region Clicks with protection

        /// <summary>
        /// This field is static, so the one-second long-press guard is shared by every instance of
        /// this screen.
        /// </summary>
        private static long _lastClickTime;
        #endregion

        /// <summary>
        /// Request code that links the picker result back to OnActivityResult.
        /// </summary>
        private const int _selectImageFromLibraryId = 1337;

        private FlexboxLayout _flexboxLayout;
        public List<Attachment> Attachments
        {
            get
            {
                return ViewModel.Attachments;
            }
            // The incoming value is ignored; the redraw reads ViewModel.Attachments directly.
            set
            {
                DrawAttachments();
            }
        }

        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
            SetContentView(Resource.Layout.view_order_attachments);

            _flexboxLayout = FindViewById<FlexboxLayout>(Resource.Id.flexboxLayout);

            #region Bind values

            var set = BindingSet;
            set.Bind(this).For(v => v.Attachments).To(vm => vm.Attachments);
            set.Apply();

            var addAttachment = FindViewById<A4SButton>(Resource.Id.addButton);
            addAttachment.A4SClick += (sender, e) =>
            {
                // Replaces the activity's own Intent with the picker request, which is limited to
                // image types.
                Intent = new Intent();
                this.Intent.SetType("image/*");
                Intent.SetAction(Intent.ActionGetContent);
                StartActivityForResult(Intent.CreateChooser(Intent, "AddAttachment".Translate()), _selectImageFromLibraryId);
            };

            #endregion
        }

        private void DrawAttachments()
        {
            // All tiles are removed first, so each redraw rebuilds the full list instead of
            // appending to it.
            _flexboxLayout.RemoveAllViews();

            if (Attachments.Count == 0) return;

            // One layout parameters object is shared by every tile: 90 by 90 dp, growing to fill
            // leftover row space, with a 2 dp margin on each side.
            var layoutParams =
                new FlexboxLayout.LayoutParams(width: this.DpToPx(90f), height: this.DpToPx(90f))
                {
                    Order = -1,
                    FlexGrow = 1,
                };
            layoutParams.SetMargins(left: this.DpToPx(2f), top: this.DpToPx(2f), right: this.DpToPx(2f), bottom: this.DpToPx(2f));

            foreach (var attachment in Attachments)
            {
                var imageView = new ImageView(this);
                imageView.LayoutParameters = layoutParams;
                imageView.SetBackgroundResource(Resource.Drawable.bg6);
                imageView.LongClick += (sender, e) =>
                {
                    // For example, a second long press 600 ms after the first is dropped, while
                    // one at 1200 ms goes ahead.
                    if ((SystemClock.ElapsedRealtime() - _lastClickTime) < 1000)
                    {
                        return;
                    }
                    _lastClickTime = SystemClock.ElapsedRealtime();

                    ViewModel.DeleteAttachment(attachment, deleted =>
                    {
                        // The tile is removed only when the view model reports that the attachment
                        // was deleted.
                        if (deleted)
                            _flexboxLayout.DeleteWithAnimation(imageView);
                    });
                };

                _flexboxLayout.AddView(imageView);
                // Images are decoded fresh each time, skipping Glide's memory and disk caches, and
                // are scaled to fit within 200 by 200 pixels.
                var options = new Com.Bumptech.Glide.Request.RequestOptions()
                    .InvokeDiskCacheStrategy(Com.Bumptech.Glide.Load.Engine.DiskCacheStrategy.None)
                    .SkipMemoryCache(true)
                    .FitCenter()
                    .Override(200, 200);
                this.LoadImage(Convert.FromBase64String(attachment.ContentAsBase64), imageView, options);
            }
        }

        protected override void OnActivityResult(int requestCode, [GeneratedEnum] Result resultCode, Intent data)
        {
            // Cancelled picks and results for other request codes are ignored.
            if (requestCode == _selectImageFromLibraryId && resultCode == Result.Ok && data != null)
            {
                using (Stream stream = ContentResolver.OpenInputStream(data.Data))
                using (Android.Graphics.Bitmap bitmap = Android.Graphics.BitmapFactory.DecodeStream(stream))
                {
                    string base64 = bitmap.ToBase64();

                    // Only non-blank Base64 becomes an attachment.
                    if (!string.IsNullOrWhiteSpace(base64))
                    {
                        ViewModel.AddAttachment(new Attachment { ContentAsBase64 = base64 });
                    }
                }
            }
        }
    }
}
