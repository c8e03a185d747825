using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using MvvmCross.Binding.BindingContext;
using Ixrono.App4Sales.Client.Core.ViewModels;
using Ixrono.App4Sales.Client.Droid.Extensions;
using Ixrono.App4Sales.Client.Models;
using Ixrono.MvvmcrossEx.Core.Extensions;
using System;
using System.IO;
using System.Linq;
using Action = System.Action;
using Camera = Android.Hardware.Camera;
using Android.Support.V4.Content;
using Android;
using Android.Hardware;
using Android.Graphics;
using Java.IO;

namespace Ixrono.App4Sales.Client.Droid.Views
{
    /// <summary>
    /// Camera screen that takes one photo and returns it to the caller as a base64 string, or null
    /// when the camera delivered no data.
    /// </summary>
    [Activity]
    public class TakePictureView : ViewBase<TakePictureView, TakePictureViewModel, object, string>, Camera.IAutoFocusCallback, Camera.IPictureCallback
    {
        #region Attributes

        private ImageButton _takePictureButton;
        private Camera _camera;
        private bool _cameraReleased;
        private FrameLayout _frameLayout;

        #endregion

        #region Constructors

        public TakePictureView() : base(Resource.Layout.view_take_picture) { }

        #endregion

        #region Activity events

        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);

            _frameLayout = FindViewById<FrameLayout>(Resource.Id.frameLayout);
            _frameLayout.Click += (sender, e) =>
            {
                // Tapping the preview requests an autofocus, when a camera is open; the result
                // callback is ignored.
                _camera?.AutoFocus(this);
            };

            _takePictureButton = FindViewById<ImageButton>(Resource.Id.takePictureButton);
            _takePictureButton.Click += delegate
            {
                // The preview is restarted first, since the camera stops previewing after each
                // capture and taking a picture needs a running preview. Without an open camera
                // the tap does nothing.
                _camera?.StartPreview();
                _camera?.TakePicture(null, null, this);
            };

            // Without the camera permission the preview is not set up here; the request code 12
            // identifies that permission prompt.
            Boolean hasCamera = (ContextCompat.CheckSelfPermission(this, Android.Manifest.Permission.Camera) == Permission.Granted);

            if (hasCamera)
            {
                SetCameraPreview();
            }
            else
            {
                GrantPermissions(new String[] { Android.Manifest.Permission.Camera }, 12);
            }
        }

        protected override void OnDestroy()
        {
            _camera?.StopPreview();
            _camera?.Release();
            // Marks the camera as released, as OnPause does.
            _cameraReleased = true;

            base.OnDestroy();
        }

        protected override void OnPause()
        {
            // The camera is released while the screen is away, so other apps can use it; OnResume
            // opens it again.
            _camera?.StopPreview();
            _camera?.Release();
            _cameraReleased = _camera != null;
            _camera = null;

            base.OnPause();
        }

        protected override void OnResume()
        {
            if (_cameraReleased)
            {
                // A released camera cannot be used again, so a new one is opened with its own
                // preview.
                _frameLayout.RemoveAllViews();
                SetCameraPreview();
                _cameraReleased = false;
            }
            base.OnResume();
        }

        #endregion

        #region Camera methods

        private Camera SetUpCamera()
        {
            // Returns null when the camera cannot be opened (in use or unavailable); callers must
            // handle that.
            Camera camera = null;
            try
            {
                camera = Camera.Open();
            }
            catch (Exception)
            {
            }

            return camera;
        }

        private void SetCameraPreview()
        {
            _camera = SetUpCamera();

            // No camera, no preview view: the screen stays empty instead of failing.
            if (_camera == null) return;

            var frameLayout = FindViewById<FrameLayout>(Resource.Id.frameLayout);
            frameLayout.AddView(new CameraPreview(this, _camera));
        }

        #endregion

        #region IPictureCallback implementation

        public void OnPictureTaken(byte[] data, Camera camera)
        {
            if (data != null)
            {
                // convert from byte array to Bitmap
                using (var originalImage = BitmapFactory.DecodeByteArray(data, 0, data.Length))
                {
                    // Rotated by 90 degrees to match the portrait display orientation set in
                    // CameraPreview; the result is disposed after encoding.
                    using (var bitmap = RotateBitmap(originalImage, 90))
                    {
                        var base64Value = bitmap.ToBase64();
                        if (!string.IsNullOrWhiteSpace(base64Value))
                        {
                            ViewModel.SetResultAndClose(base64Value);
                        }
                    }
                }
            }
            else
            {
                // A null result tells the caller that no picture was taken.
                ViewModel.SetResultAndClose(null);
            }
        }

        public static Bitmap RotateBitmap(Bitmap source, float angle)
        {
            Android.Graphics.Matrix matrix = new Android.Graphics.Matrix();
            matrix.PostRotate(angle);
            // Passing true filters the rotated pixels; width and height swap for a 90-degree turn,
            // e.g. 1600x1200 becomes 1200x1600.
            return Bitmap.CreateBitmap(source, 0, 0, source.Width, source.Height, matrix, true);
        }

        #endregion

        #region ICameraAutoFocus implementation

        public void OnAutoFocus(bool success, Camera camera)
        { }
        #endregion
    }

    /// <summary>
    /// Surface that shows the live camera preview and keeps it attached to the holder as the
    /// surface is created and resized.
    /// </summary>
    public class CameraPreview : SurfaceView, ISurfaceHolderCallback
    {
        private Camera _camera;

        public CameraPreview(Context context, Camera camera) : base(context)
        {
            _camera = camera;

            // Rotates the preview by 90 degrees so it appears upright in portrait.
            _camera.SetDisplayOrientation(90);
            Holder.AddCallback(this);
        }

        public void SurfaceChanged(ISurfaceHolder holder, [GeneratedEnum] Format format, int width, int height)
        {
            if (Holder.Surface == null)
            {
                // preview surface does not exist
                return;
            }

            // stop preview before making changes
            try
            {
                _camera.StopPreview();
            }
            catch (Exception)
            {
                // ignore: tried to stop a non-existent preview
            }

            // start preview with new settings
            try
            {
                _camera.SetPreviewDisplay(Holder);
                _camera.StartPreview();

            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Sets the preview target before starting it, because a preview has nothing to draw on
        /// until the surface exists.
        /// </summary>
        public void SurfaceCreated(ISurfaceHolder holder)
        {
            // The Surface has been created, now tell the camera where to draw the preview.
            try
            {
                _camera.SetPreviewDisplay(holder);
                _camera.StartPreview();
            }
            catch (System.IO.IOException e)
            {
                throw e;
            }
        }

        public void SurfaceDestroyed(ISurfaceHolder holder)
        {}
    }
}
