/*
 * Builds the new-customer form from field groups that the view model supplies, and turns a
 * returned photo into JPEG bytes. The binding set up in OnCreate pushes the view model's Groups
 * into the Groups property, and its setter redraws the whole form each time. The camera menu item
 * passes control to the view model, and OnActivityResult converts the returned photo file into the
 * File byte array.
 */
using Android;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Graphics;
using Android.OS;
using Android.Runtime;
using Android.Support.V4.Content;
using Android.Support.V7.Widget;
using Android.Views;
using Android.Widget;
using Java.IO;
using MvvmCross.Binding.BindingContext;
using Ixrono.App4Sales.Client.Core.ViewModels;
using Ixrono.App4Sales.Client.Core.ViewModels.Requests;
using Ixrono.App4Sales.Client.Droid.Controls;
using Ixrono.App4Sales.Client.Droid.Controls.AddNewCustomer;
using Ixrono.App4Sales.Client.Models;
using System.Collections.Generic;
using System.IO;
using Logger = Ixrono.App4Sales.Client.Core.Logger;

namespace Ixrono.App4Sales.Client.Droid.Views
{
    [Activity(WindowSoftInputMode = SoftInput.AdjustPan)]
    public class AddNewCustomerView : ViewBase<AddNewCustomerView, AddNewCustomerViewModel, Customer, bool>
    {
        /// <summary>
        /// Path of the photo file that OnActivityResult reads back. When this path is null and the
        /// result also carries no intent data, the result is ignored.
        /// </summary>
        string currentPhotoPath;
        private List<NewCustomerGroupViewModel> _groups;

        /// <summary>
        /// JPEG bytes of the last accepted photo. It is set to null when compression fails.
        /// </summary>
        private byte[] File { get; set; }

        public AddNewCustomerView() : base(Resource.Layout.activity_add_new_customer)
        {
        }

        public List<NewCustomerGroupViewModel> Groups
        {
            get { return _groups; }
            set
            {
                _groups = value;

                DrawGroups();
            }
        }

        /// <summary>
        /// Acts only on request code 1 with an OK result. The file at currentPhotoPath is decoded,
        /// and handling stops if decoding gives no bitmap. The bitmap is then re-encoded as JPEG at
        /// quality 80 and stored in File.
        /// </summary>
        protected override void OnActivityResult(int requestCode, [GeneratedEnum] Result resultCode, Intent data)
        {
            if (requestCode == 1 && resultCode == Result.Ok)
            {
                byte[] bitmapData = null;
                if (data == null && currentPhotoPath == null)
                {
                    return;
                }
                Bitmap bitmap = global::Android.Graphics.BitmapFactory.DecodeFile(currentPhotoPath);
                if (bitmap == null)
                {
                    return;
                }
                Java.IO.File imgFile = new Java.IO.File(currentPhotoPath);
                using (var memoryStream = new MemoryStream())
                {
                    if (bitmap.Compress(Bitmap.CompressFormat.Jpeg, 80, memoryStream))
                    {
                        bitmapData = memoryStream.ToArray();
                    }
                }
                File = bitmapData;
            }
        }


        private void ShowActiveCamera()
        {
            ViewModel.TakePictureFromBusinessCard();
        }



        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
            

            var set = this.CreateBindingSet<AddNewCustomerView, AddNewCustomerViewModel>();
            set.Bind(this).For(v => v.Groups).To(vm => vm.Groups);

            set.Apply();
        }

        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            if(item.ItemId == Resource.Id.menu_camera)
            {
                ShowActiveCamera();
                return true;
            }
            return base.OnOptionsItemSelected(item);
        }

        /// <summary>
        /// Rebuilds the form from scratch by first removing every child of customerFormContent, so
        /// repeated Groups assignments don't stack sections. Groups without fields are skipped and
        /// do not advance the counter: with groups of 0, 3 and 2 fields, the second and third
        /// become groups 1 and 2. Collapsable definitions become a CollapsableGroup; all others
        /// become a StaticGroup using the section field row layout.
        /// </summary>
        public void DrawGroups()
        {
            var customerFormContent = FindViewById<LinearLayout>(Resource.Id.customerFormContent);
            customerFormContent.RemoveAllViews();

            var grCounter = 0;
            var clientService = MvvmCross.Mvx.IoCProvider.Resolve<MvvmcrossEx.Core.IClientService>();
            var istablet = clientService.IsTablet;
            foreach (var group in Groups)
            {
                if (group.Fields.Count == 0) continue;
                grCounter++;
                LinearLayout gr = null;
                if (group.GroupDefinition.IsCollapsable)
                {
                    gr = new CollapsableGroup(group, grCounter, this);
                }
                else
                {
                    gr = new StaticGroup(group, grCounter, this, Resource.Layout.inc_customer_section_field);
                }
                customerFormContent.AddView(gr);
            }
        }
    }
}
