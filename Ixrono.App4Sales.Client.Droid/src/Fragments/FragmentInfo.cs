/*
 * A plain holder pairing a title, a fragment Type and an A4SViewModelBase, with no logic.
 */
using Ixrono.App4Sales.Client.Core.ViewModels;
using System;

namespace Ixrono.App4Sales.Client.Droid.Fragments
{
    public class FragmentInfo
    {
        public string Title { set; get; }
        public Type FragmentType { set; get; }
        public A4SViewModelBase ViewModel { set; get; }
    }
}
