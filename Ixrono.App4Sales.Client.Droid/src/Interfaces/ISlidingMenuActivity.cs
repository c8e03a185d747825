using Android.Support.V4.Widget;
using Android.Support.V7.App;
using Android.Support.V7.Widget;

namespace Ixrono.App4Sales.Client.Droid.Interfaces
{
    /// <summary>
    /// This interface defines the common elements in two versions of SlidingMenuActivity,
    /// depending on the SubframeMenu
    /// </summary>
    public interface ISlidingMenuActivity
    {
        Toolbar Toolbar { get; set; }
        DrawerLayout DrawerLayout { get; set; }
        ActionBarDrawerToggle DrawerToggle { get; set; }
    }

}
