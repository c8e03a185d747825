/*
 * Shows one item passed in by navigation, uses its item code as the title and reloads extra
 * information each time the view resumes. AddToOrder opens one of two screens, chosen by the
 * catalog setting AddItemPerOrderType.
 */
using System.Threading.Tasks;

using Ixrono.App4Sales.Client.Models;
using Ixrono.App4Sales.Client.Core.ViewModels.Requests;
using Ixrono.App4Sales.Client.Core.Interfaces;
using Ixrono.App4Sales.Client.Core.Extensions;

namespace Ixrono.App4Sales.Client.Core.ViewModels
{
    public class ItemDetailsViewModel : ItemViewModelBase<Item>
    {
        private string _title;

        public ItemDetailsViewModel(IRealTimeDataService realTimeDataService) : base(realTimeDataService) {}

        public override string Title
        {
            get => _title;
            set => SetProperty(() => Title, ref _title, value);
        }

        public override void Prepare(Item parameter)
        {
            Item = parameter;
            // A null parameter leaves Item null and gives a null title.
            Title = parameter?.ItemCode;
        }

        public override async Task OnResume()
        {
            // The base resume logic runs first, then the extra information is loaded.
            await base.OnResume();

            LoadExtraInfo();

        }

        public async Task AddToOrder()
        {
            // When the setting is on, the whole item goes to the multi-order-type screen.
            // Otherwise a request built from the item code goes to the single add-to-order screen.
            if (SettingsService.CatalogSettings.AddItemPerOrderType)
            {
                await this.ShowViewModel<AddToMultipleOrderTypeViewModel, Item > (Item);
            } else
            {
                // Item must be non-null here, since its ItemCode is read directly.
                await this.ShowViewModel<AddToOrderViewModel, AddToOrderViewModelRequest>(new AddToOrderViewModelRequest(Item.ItemCode, -1, true));
            }
        }
    }
}
