/*
 * Shows an attachment list in a transparent-themed activity. The content layout is set after base
 * creation, and the attachments list gets a divider between rows; this step is skipped if the
 * layout has no such list.
 */
using Android.App;
using Android.OS;
using Android.Support.V7.Widget;
using Ixrono.App4Sales.Client.Core.ViewModels;
using Ixrono.App4Sales.Client.Droid.Controls;
using Ixrono.App4Sales.Client.Models;
using System.Collections.Generic;

namespace Ixrono.App4Sales.Client.Droid.Views
{
    [Activity(Theme = "@style/Theme.Transparent")]
    public class AttachmentListView : ViewBase<AttachmentListView, AttachmentListViewModel, List<Attachment>, bool>
    {
        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
            SetContentView(Resource.Layout.attachment_list);

            var searchList = FindViewById<MvvmCross.Droid.Support.V7.RecyclerView.MvxRecyclerView>(Resource.Id.attachmentsList);
            searchList?.AddItemDecoration(new RecyclerViewDivider(this));
        }
    }
}
