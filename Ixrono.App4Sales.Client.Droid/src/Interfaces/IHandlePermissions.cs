using System;
using Android.Content.PM;

namespace Ixrono.App4Sales.Client.Droid.Interfaces
{
    /// <summary>
    /// Used to add in a MvxActivityCommon to inject delegates on RequestPermissionsResult
    /// </summary>
    public interface IHandlePermissions
    {
        //Delagate used to handle the RequestPermissions req 
        Action<int, string[], Permission[]> OnRequestPermissions { get; set; }
    }
}
