namespace Ixrono.App4Sales.Client.Core.Services.Storage
{
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading.Tasks;
    using Ixrono.App4Sales.Client.Core.Interfaces;
    using Ixrono.MvvmcrossEx.Core.Interfaces;
    using Ixrono.MvvmcrossEx.Interfaces;
    using MvvmCross;

    /// <summary>
    /// Base for services that read batched or cached data. The storage and REST services are
    /// resolved when a subclass is constructed, so both must already be registered in the IoC
    /// container by then.
    /// </summary>
    public abstract class StorageBase
    {
        /// <summary>
        /// The default batch value to use.
        /// </summary>
        protected const int BatchSize = 100;

        /// <summary>
        /// A large batch value.
        /// </summary>
        protected const int LargeBatchSize = 2000;

        /// <summary>
        /// Reference to the order service, using as a property rather than the constructor to avoid injection loop. 
        /// OrderService needs StorageService already in place.
        /// </summary>
        private IOrderService _orderService;

        protected StorageBase()
        {
            this.StorageService = Mvx.IoCProvider.Resolve<IStorageService>();
            this.RestService = Mvx.IoCProvider.Resolve<IRestService>();
        }

        /// <summary>
        /// Reference to the order service, using as a property rather than the constructor to avoid injection loop. 
        /// OrderService needs StorageService already in place.
        /// </summary>
        protected IOrderService OrderService
        {
            get
            {
                // Resolved on first access and kept for the lifetime of this instance.
                if (_orderService == null)
                {
                    _orderService = Mvx.IoCProvider.Resolve<IOrderService>();
                }

                return _orderService;
            }
        }

        /// <summary>
        /// Gets the storage service.
        /// </summary>
        protected IStorageService StorageService { get; }

        /// <summary>
        /// Gets the REST service.
        /// </summary>
        protected IRestService RestService { get; }

        /// <summary>
        /// Reads object from file index taken in consideration
        /// </summary>
        /// <typeparam name="TObject">The type.</typeparam>
        /// <param name="index">The index of the object</param>
        /// <param name="batchSize">Defines the number of elmement on the same file.</param>
        /// <param name="directory">The source directory.</param>
        /// <returns>
        /// Awaitable task with the requested object.
        /// </returns>
        protected async Task<TObject> Load<TObject>(int index, int batchSize, string directory)
            where TObject : IBatchIndex
        {
            // Objects are grouped into files of batchSize entries, named after the batch number.
            // For example, index 250 with batchSize 100 reads file "2", which holds indexes 200 to
            // 299.
            var fileName = (index / batchSize).ToString();

            // Getting the batch list
            var objectList = await StorageService.GetObjectAsync<List<TObject>>(directory, fileName, false);

            // A missing batch file gives null, and an index absent from its batch gives default,
            // so callers must handle default either way.
            if (objectList != null)
            {
                return objectList.FirstOrDefault(x => x.Index == index);
            }

            return default(TObject);
        }
    }
}
