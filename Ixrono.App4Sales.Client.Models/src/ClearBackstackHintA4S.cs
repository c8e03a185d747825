using MvvmCross.ViewModels;

namespace Ixrono.App4Sales.Client.Models
{
    public class ClearBackstackHintA4S : MvxPresentationHint
    {
        public ClearBackstackHintA4S(string viewModelName, bool resetData)
        {
            View = viewModelName.EndsWith("ViewModel") ? viewModelName.Substring(0, viewModelName.Length - "Model".Length) : viewModelName;
            ResetData = resetData;
        }

        /// <summary>
        /// The view of the view model, e.g. MainView for MainViewModel.
        /// </summary>
        public string View { get; }
        public bool ResetData { get; }
    }
}
