/*
 * Edits the reference, notes and three remarks of the order held by OrderService through local
 * copies. The constructor copies these fields from the current order. Save writes them back, calls
 * SaveChanges and closes the view, while Cancel only closes, so edits are discarded. When there is
 * no current order, the fields stay null and Save just closes.
 */
using Ixrono.App4Sales.Client.Core.Models;
using Ixrono.App4Sales.Client.Models;

namespace Ixrono.App4Sales.Client.Core.ViewModels
{
    public class OrderNotesViewModel : A4SViewModelBase
    {
        private string _yourReference;
        private string _notes;
        private string _remark1;
        private string _remark2;
        private string _remark3;

        /// <summary>
        /// The values are copied once at construction, so later changes to the order are not
        /// reflected while this view is open.
        /// </summary>
        public OrderNotesViewModel()
        {
            if (OrderService.Order != null)
            {
                YourReference = OrderService.Order.YourReference;
                Notes = OrderService.Order.Notes;
                Remark1 = OrderService.Order.Remark1;
                Remark2 = OrderService.Order.Remark2;
                Remark3 = OrderService.Order.Remark3;
            }
        }

        /// <summary>
        /// These enabled flags are constant, so the fields are always editable.
        /// </summary>
        public bool YourReferenceEnabled => true;
        public string YourReference { get => _yourReference; set => SetProperty(ref _yourReference, value); }
        public bool NotesEnabled => true;
        public string Notes { get => _notes; set => SetProperty(ref _notes, value); }
        public bool RemarksEnabled => true;
        public string Remark1 { get => _remark1; set => SetProperty(ref _remark1, value); }
        public string Remark2 { get => _remark2; set => SetProperty(ref _remark2, value); }
        public string Remark3 { get => _remark3; set => SetProperty(ref _remark3, value); }

        public void Cancel()
        {
            NavigationService.Close(this);
        }

        public void Save()
        {
            if(OrderService.Order != null)
            {
                OrderService.Order.YourReference = YourReference;
                OrderService.Order.Notes = Notes;
                OrderService.Order.Remark1 = Remark1;
                OrderService.Order.Remark2 = Remark2;
                OrderService.Order.Remark3 = Remark3;
                // All five fields are written back before saving, even if none of them changed.
                OrderService.SaveChanges();
            }
            NavigationService.Close(this);
        }
    }
}
