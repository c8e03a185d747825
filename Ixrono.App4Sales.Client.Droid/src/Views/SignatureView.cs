/*
 * Captures a handwritten signature on a SignaturePadView and hands it back as PNG bytes plus the
 * raw stroke points. Any points the view model already holds are loaded onto the pad first. Save,
 * Clear and Cancel buttons drive the flow; Clear only wipes the pad and leaves the view model
 * unchanged.
 */
using Android.App;
using Android.Graphics;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using MvvmCross.Platforms.Android.Views;
using Ixrono.App4Sales.Client.Core.ViewModels;
using System;
using System.Drawing;
using System.IO;
using Xamarin.Controls;

namespace Ixrono.App4Sales.Client.Droid.Views
{
    [Activity(Theme = "@style/Theme.Transparent")]
    public class SignatureView : ViewBase<SignatureView, SignatureViewModel>
    {
        SignaturePadView _signaturePad;

        /// <summary>
        /// Reads and writes the pad's stroke points directly, so it needs the pad that OnCreate
        /// looks up.
        /// </summary>
        public System.Drawing.PointF[] DrawingPoints {
            get
            {
                return _signaturePad.Points;
            }
            set
            {
                _signaturePad.LoadPoints(value);
            }
        }

        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
            SetContentView(Resource.Layout.signature);

            _signaturePad = FindViewById<SignaturePadView>(Resource.Id.signatureView);
            _signaturePad.SoundEffectsEnabled = false;
            // Blank strings empty the pad's own clear label, caption and prompt texts; this layout
            // has its own Clear button.
            _signaturePad.ClearLabelText = "";
            _signaturePad.CaptionText = "";
            _signaturePad.SignaturePromptText = "";

            if (ViewModel.SignaturePoints != null)
            {
                _signaturePad.LoadPoints(ViewModel.SignaturePoints);
            }

            FindViewById<Button>(Resource.Id.btnSaveSignature).Click += (sender, e) =>
            {
                // When the pad yields no image, Save gets null bytes and null points. Otherwise
                // the image is encoded as PNG, where the quality value 100 has no effect, and
                // saved together with the current points. Any exception is shown as an error
                // message, and the bitmap is disposed either way.
                using (var bitmap = _signaturePad.GetImage(true, true))
                {
                    try
                    {
                        if (bitmap == null) {
                            ViewModel.Save(null, null);
                            return;
                        }
                        var stream = new MemoryStream();
                        bitmap.Compress(Android.Graphics.Bitmap.CompressFormat.Png, 100, stream);

                        ViewModel.Save(stream.ToArray(), DrawingPoints);
                    }
                    catch (Exception ex)
                    {
                        ViewModel.ShowError("Could not save the signature: " + ex.Message);
                    }
                }
            };
            FindViewById<Button>(Resource.Id.btnSignatureClear).Click += (sender, e) =>
            {
                _signaturePad.Clear();
            };
            FindViewById<Button>(Resource.Id.btnCancelSignature).Click += (sender, e) =>
            {
                ViewModel.Cancel();
            };
        }
    }
}
