/*
 * Turns values bound from the view model into parts of an item screen. Each property setter keeps
 * the value in its backing field and passes it to the matching builder called on this view.
 * ItemDetailsView binds all four properties in OnCreate and raises them again after rotation, so
 * each section is rebuilt inside the new layout.
 */
using System.Collections.Generic;
using MvvmCross;
using MvvmCross.Droid.Support.V4;
using MvvmCross.IoC;
using Ixrono.App4Sales.Client.Core.Interfaces;
using Ixrono.App4Sales.Client.Core.Services;
using Ixrono.App4Sales.Client.Core.ViewModels;
using Ixrono.App4Sales.Client.Droid.Extensions;
using Ixrono.App4Sales.Client.Droid.Fragments;
using Ixrono.App4Sales.Client.Models;

namespace Ixrono.App4Sales.Client.Droid.Views
{
    /// <summary>
    /// Every setter stores its value and then builds the matching part of the screen. A new
    /// assignment redraws that part, even when the value is the same.
    /// </summary>
    public abstract class ItemView<TView, TViewModel, TViewModelRequest> : ViewBase<TView, TViewModel, TViewModelRequest, bool> 
        where TView : ViewBase<TViewModel, TViewModelRequest, bool> 
        where TViewModel : ItemViewModelBase<TViewModelRequest> 
    {
        public ItemView()
        {
        }

        /// <summary>
        /// The layout resource id goes to the base class. ItemDetailsView passes its own layout
        /// through this constructor.
        /// </summary>
        public ItemView(int viewResourceId):
            base(viewResourceId)
        {
        }

        /// <summary>
        /// These fields hold the last value assigned. The getters return them without building
        /// anything.
        /// </summary>
        private FreeFields _freeFields;
        private List<StockValue> _stockInformation;
        private List<OptKvp<string, string>> _deliveryDates;
        private List<string> _thumbnailUrls;

        public FreeFields FreeFields
        {
            get { return _freeFields; }
            set
            {
                _freeFields = value;
                // The value is handed to the builder as is, including null.
                this.CreateFreeFields(value);
            }
        }
        public List<StockValue> StockInformation
        {
            get { return _stockInformation; }
            set
            {
                _stockInformation = value;
                this.CreateStockInformation(value);
            }
        }
        public List<OptKvp<string, string>> DeliveryDates
        {
            get { return _deliveryDates; }
            set
            {
                _deliveryDates = value;
                this.CreateNextDeliveryDates(value);
            }
        }
        public List<string> ThumbnailUrls
        {
            get { return _thumbnailUrls; }
            set
            {
                // The field is stored first, so the builder and the getter see the same list.
                _thumbnailUrls = value;
                // The view model must implement IThumbnailViewModel. Otherwise the cast throws
                // when thumbnails are bound.
                this.CreateImageThumbnails(_thumbnailUrls, (IThumbnailViewModel)ViewModel);
            }
        }
    }
}
