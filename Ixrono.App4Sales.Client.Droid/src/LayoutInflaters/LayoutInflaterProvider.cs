/*
 * Holds a given LayoutInflater so that MvvmCross binding code asking for an
 * IMvxLayoutInflaterHolder can reach it.
 */
using Android.Views;
using MvvmCross.Platforms.Android.Binding.Views;

namespace Ixrono.App4Sales.Client.Droid.LayoutInflaters
{
    public class LayoutInflaterProvider : IMvxLayoutInflaterHolder
    {
        public LayoutInflaterProvider(LayoutInflater layoutInflater)
        {
            LayoutInflater = layoutInflater;
        }

        public LayoutInflater LayoutInflater { get; private set; }
    }
}
