/*
 * Sends a list of stored orders one after another and collects a result for each. Prepare starts
 * the loop as soon as the screen is prepared, updating CurrentOrder and Status as it goes. Cancel
 * only raises a flag that the loop checks before the next order, so the order being sent always
 * finishes. When the loop ends, InProgress switches the title from the sending text to the results
 * text, and the view is told to refresh Results.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Ixrono.App4Sales.Client.Core.ChildViewModels;
using Ixrono.App4Sales.Client.Core.Extensions;
using Ixrono.App4Sales.Client.Core.Interfaces;
using Ixrono.App4Sales.Client.Core.Models;
using Ixrono.App4Sales.Client.Core.Utils;
using Ixrono.MvvmcrossEx.Core.Extensions;

namespace Ixrono.App4Sales.Client.Core.ViewModels
{
    public class SendOrdersProgressViewModel : A4SViewModelBase<List<StoredOrder>>
    {
        private static Logger Log = new Logger(typeof(SendOrdersProgressViewModel));

        private IRealTimeDataService _realTimeDataService;
        private StoredOrder _currentOrder;
        private bool _inProgress;
        private bool _isCancelled;
        private List<SendOrderResultViewModel> _results;

        public SendOrdersProgressViewModel(IRealTimeDataService realTimeDataService)
        {
            _realTimeDataService = realTimeDataService;
        }

        public override string Title => InProgress 
                                            ? "SendCompletedOrders".Translate() 
                                            : "Results".Translate();

        public StoredOrder CurrentOrder
        {
            get => _currentOrder;
            set
            {
                SetProperty(ref _currentOrder, value);
                RaisePropertyChanged(() => CurrentOrderDisplayText);
                RaisePropertyChanged(() => Status);
            }
        }

        /// <summary>
        /// Example: with 3 orders and 1 result, Status reads "2/3" followed by the wait text;
        /// Capacity stays at the order count because at most that many results are added.
        /// </summary>
        public string Status => (!IsCancelled ? "{0}/{1} {2}".Format2(Results?.Count + 1, Results?.Capacity, "PleaseWait".Translate()) : "Canceling".Translate()) ?? "";

        public string CurrentOrderDisplayText => CurrentOrder.Order.OrderType?.Name + " - " + CurrentOrder.Customer?.Name;

        public bool InProgress
        {
            get => _inProgress;
            set
            {
                SetProperty(ref _inProgress, value);
                RaisePropertyChanged(() => Title);
            }
        }

        public bool IsCancelled
        {
            get => _isCancelled;
            set
            {
                SetProperty(ref _isCancelled, value);
                RaisePropertyChanged(() => Status);
            }
        }

        public List<SendOrderResultViewModel> Results
        {
            get => _results;
            set => SetProperty(ref _results, value);
        }

        /// <summary>
        /// async void, so the caller does not wait for the sends; a null list closes the screen
        /// straight away.
        /// </summary>
        public override async void Prepare(List<StoredOrder> parameter)
        {
            if (parameter == null)
            {
                await Close();
                return;
            }
            

            Results = new List<SendOrderResultViewModel>(parameter.Count);

            InProgress = true;

            try
            {
                foreach (var order in parameter)
                {
                    if (IsCancelled)
                    {
                        // The flag is reset so Status leaves the canceling text once sending has
                        // stopped.
                        IsCancelled = false;
                        break;
                    }

                    CurrentOrder = order;
                    var result = await SendOrderHandler.SendOrder(order);

                    Results.Add(result);
                }
            }
            finally
            {
                // Runs even when a send throws, so the title still switches to the results text.
                InProgress = false;
            }
            
            // Adding to the list raises no change notification, so the whole list is announced
            // once here.
            await RaisePropertyChanged(() => Results);
        }

        public void Cancel()
        {
            IsCancelled = true;
        }

        public async Task Close()
        {
            await NavigationService.Close(this);
        }
    }
}
