using MvvmCross.ViewModels;

namespace Ixrono.App4Sales.Client.Models
{
    public class ClearBackstackHintA4S : MvxPresentationHint
    {
        public ClearBackstackHintA4S(string viewModelName, bool resetData)
        {
            View = viewModelName;
            ResetData = resetData;
        }

        public string View { get; }
        public bool ResetData { get; }
    }
}
