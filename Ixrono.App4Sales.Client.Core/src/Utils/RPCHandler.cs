/*
 * Runs commands pushed from the server over an RPC hub and answers most of them by posting device
 * data back over REST. Setup connects the hub and registers ExecuteCommand as the callback.
 * ExecuteCommand picks a public method of this class whose name matches the command and invokes
 * it. Those methods resolve services from the IoC container on each call and either act on the
 * current view model or read files from storage and post them. Each command handles its own
 * exceptions, so a failing command is logged or ignored and never reaches the hub.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Ixrono.App4Sales.Client.Core.ChildViewModels;
using Ixrono.App4Sales.Client.Core.Interfaces;
using Ixrono.App4Sales.Client.Core.Models;
using Ixrono.App4Sales.Client.Models;
using Ixrono.App4Sales.Client.Models.Enums;
using Ixrono.App4Sales.Client.Models.Requests;
using Ixrono.MvvmcrossEx.Core;
using Ixrono.MvvmcrossEx.Core.Exceptions;
using Ixrono.MvvmcrossEx.Core.Extensions;
using Ixrono.MvvmcrossEx.Core.Interfaces;
using Ixrono.MvvmcrossEx.Core.Models;
using Ixrono.MvvmcrossEx.Plugins;

namespace Ixrono.App4Sales.Client.Core.Utils
{
    public class RPCHandler
    {
        /// <summary>
        /// Shared by every command method and used for their error reports.
        /// </summary>
        static readonly Logger Log = new Logger(typeof(RPCHandler));

        // This class is a singleton
        public static RPCHandler Instance { get; } = new RPCHandler();

        private readonly IDeviceInfoPlugin _deviceInfo;
        private readonly IRPCService _rpcService;

        private RPCHandler()
        {
            _deviceInfo = MvvmCross.Mvx.IoCProvider.Resolve<IDeviceInfoPlugin>();
            _rpcService = MvvmCross.Mvx.IoCProvider.Resolve<IRPCService>();
        }

        /// <summary>
        /// Stops any earlier connection first and ignores its errors, so Setup can be called again
        /// with a new url or user. The hub then reports every incoming command to ExecuteCommand.
        /// </summary>
        public async Task Setup(string url, string username)
        {
            try
            {
                _rpcService.Stop();
            }
            catch
            {
                // ignored
            }
            await _rpcService.Start("App4SalesHub", url, username, ExecuteCommand);
        }

        public void ExecuteCommand(string command, object[] parameters)
        {
            // GetMethods returns only public methods, so the private helpers below can never be
            // reached as commands. The first name match wins, which for RemoveSavedOrders is the
            // public one-argument overload.
            var method = typeof(RPCHandler).GetMethods().FirstOrDefault(x => x.Name.IsEquals(command));
            // An unknown command leaves method null: the comparison is then false and the else
            // branch's null-conditional call does nothing. For async commands the returned Task is
            // not awaited, so this call returns at the command's first await. The parameters array
            // must match the target's parameter count, or Invoke throws.
            if (method?.GetParameters().Length == 0)
            {
                method?.Invoke(this, null);
            }
            else
            {
                method?.Invoke(this, parameters);
            }
        }

        public async Task FullSync()
        {
            Log.Info("Executing FullSync");
            try
            {
                // The command runs on whichever view model is current, so the sync happens in that
                // screen's context.
                var currentView = MvvmCross.Mvx.IoCProvider.Resolve<ICurrentViewModel>()?.CurrentViewModel;

                if (currentView == null)
                {
                    await Log.Error("Could not execute a full sync on currentViewModel, CurrentViewModel is null");
                    return;
                }

                await currentView.StartFullSync();
            }
            catch (Exception ex)
            {
                Log.Error("Could not execute a full sync on currentViewModel", ex);
            }
        }


        /// <summary>
        /// Accepts a day as an eight-digit year-month-day string. Anything else, including null,
        /// falls back to the current day, and that day's log files are posted together with the
        /// device id and OS version.
        /// </summary>
        public async Task ReadLogFiles(object value)
        {
            Log.Info($"Executing ReadLogFiles, with value {value}");

            DateTime today;
            // By default, the current day is taken
            // Be aware that the expected date fomat is yyyyMMdd
            try
            {
                if (!DateTime.TryParseExact(value?.ToString(), "yyyyMMdd", CultureInfo.InvariantCulture,
                    DateTimeStyles.None, out today))
                {
                    today = DateTime.Now;
                }
            }
            catch (Exception ex)
            {
                Log.Error($"Could not parse the input '{value}' to DateTime (format: {"yyyyMMdd"}", ex);
                today = DateTime.Now;
            }

            try
            {
                var logFileDictionary = await Log.ReadLogFilesAsync(today);

                await MvvmCross.Mvx.IoCProvider.Resolve<IRestService>().Post(Routes.LogFiles, new LogFilesRequest
                {
                    DeviceId = _deviceInfo.DeviceId,
                    OsVersion = _deviceInfo.OSVersion,
                    LogFiles = logFileDictionary
                });
            }
            catch (Exception ex)
            {
                Log.Error("Could not send the logFiles to the server", ex);
            }
        }

        /// <summary>
        /// Posts one request per order file, so one failed upload is logged and the rest still go
        /// out. A null result from ReadOrderFiles becomes an empty set, and nothing is sent.
        /// </summary>
        public async Task ReadOrdersSingle(object value)
        {
            foreach (var kvp in await ReadOrderFiles(value) ?? new Dictionary<string, string>())
            {
                try
                {
                    await MvvmCross.Mvx.IoCProvider.Resolve<IRestService>().Post(Routes.UploadFiles, new FileUploadRequest
                    {
                        DeviceId = _deviceInfo.DeviceId,
                        OSVersion = _deviceInfo.OSVersion,
                        Files = new Dictionary<string, string> { { kvp.Key, kvp.Value } }
                    });
                }
                catch (Exception ex)
                {
                    Log.Error($"Exception in RPC - ReadOrdersSingle with value '{value}' and filename {kvp.Key}, body = {kvp.Value}", ex);
                }
            }
        }
        /// <summary>
        /// Posts all matching order files in a single request, so one failure loses the whole
        /// upload and logs it once.
        /// </summary>
        public async Task ReadOrders(object value)
        {
            try
            {
                var files = await ReadOrderFiles(value);
                await MvvmCross.Mvx.IoCProvider.Resolve<IRestService>().Post(Routes.UploadFiles, new FileUploadRequest
                {
                    DeviceId = _deviceInfo.DeviceId,
                    OSVersion = _deviceInfo.OSVersion,
                    Files = files
                });
            }
            catch (Exception ex)
            {
                Log.Error($"Exception in RPC - ReadOrders with value '{value}'", ex);
            }
        }

        /// <summary>
        /// Shows the stored unlock password to the user on the current screen. When no password is
        /// set, nothing is shown.
        /// </summary>
        public void Unlock()
        {
            var currentView = MvvmCross.Mvx.IoCProvider.Resolve<ICurrentViewModel>()?.CurrentViewModel;

            if (currentView == null)
            {
                Log.Error("Could not retrieve the unlock code from the currentViewModel, CurrentViewModel is null");
                return;
            }

            var unlockPassword = MvvmCross.Mvx.IoCProvider.Resolve<ISettingsService>().GeneralSettings.UnlockPassword;

            if (!string.IsNullOrWhiteSpace(unlockPassword))
            {
                currentView.ShowError("UnlockPassword".Translate(unlockPassword), "UnlockApp4Sales".Translate());
            }
        }

        /// <summary>
        /// Deletes every saved order file in the folder for the given status.
        /// </summary>
        public async Task RemoveSavedOrders(object value)
        {
            await RemoveSavedOrders(value, false);
        }

        /// <summary>
        /// Deletes only the saved orders whose stored order already has an order number. Orders
        /// still waiting for a number are kept.
        /// </summary>
        public async Task RemoveSavedOrdersWithOrderNumber(object value)
        {
            await RemoveSavedOrders(value, true);
        }

        /// <summary>
        /// The storage read sits outside the try, so its errors reach the caller. Inside the try
        /// only RestException is caught.
        /// </summary>
        public async Task ReadNewCustomers()
        {
            var filesInOfflineNewCustomers = await MvvmCross.Mvx.IoCProvider.Resolve<IStorageService>().GetFilesFromDirectoryAsync(Folder.OfflineNewCustomers);

            var newCustomerFiles = new Dictionary<string, string>();
            try
            {
                foreach (var kvp in filesInOfflineNewCustomers)
                {
                    if (!string.IsNullOrWhiteSpace(kvp.Key))
                    {
                        var filename = kvp.Key;
                        // Keys are full paths, so everything before the first match of the package
                        // name is cut off. For example, "/data/x/com.ixrono.app4sales/a.json"
                        // becomes "com.ixrono.app4sales/a.json". When there is no match (-1) or
                        // the match is at position 0, the key stays unchanged.
                        var pos = kvp.Key.IndexOf("com.ixrono.app4sales", StringComparison.OrdinalIgnoreCase);
                        if (pos > 0)
                        {
                            filename = kvp.Key.Substring(pos);
                        }

                        // Two paths can trim to the same name. The later one gets a GUID prefix so
                        // Dictionary.Add does not throw on a duplicate key.
                        if (newCustomerFiles.ContainsKey(filename))
                        {
                            filename = $"{Guid.NewGuid()}_{filename}";
                        }

                        newCustomerFiles.Add(filename, kvp.Value);
                    }
                }

                await MvvmCross.Mvx.IoCProvider.Resolve<IRestService>().Post(Routes.UploadFiles, new FileUploadRequest
                {
                    DeviceId = _deviceInfo.DeviceId,
                    OSVersion = _deviceInfo.OSVersion,
                    Files = newCustomerFiles
                });
            }
            catch (RestException ex)
            {
                Log.Error("Error in ReadOrders (RPC)", ex);
            }
        }

        /// <summary>
        /// Turns the command argument into a status by parsing it as an integer. Null or
        /// non-numeric input makes int.Parse throw, which gives null. The cast does not check that
        /// the enum defines the number, so "7" yields (OrderStatus)7 even when 7 has no name.
        /// </summary>
        private OrderStatus? GetOrderStatus(object value)
        {
            // status can be ignored
            OrderStatus? orderStatus = null;
            try
            {
                orderStatus = (OrderStatus) int.Parse(value?.ToString());
            }
            catch
            {
                // Ignore
            }
            return orderStatus;
        }

        private async Task RemoveSavedOrders(object value, bool  shouldHaveOrderNumber)
        {
            var status = GetOrderStatus(value);
            // Unlike ReadOrderFiles, a missing status does not fall back to the root Orders
            // folder. No status means nothing is deleted.
            if (!status.HasValue)
            {
                return;
            }

            // The status formats as its enum name, or as a bare number when undefined, so
            // (OrderStatus)7 reads from an Orders subfolder named "7".
            var folder = Path.Combine(Folder.Orders, $"{status}");
            var files = await MvvmCross.Mvx.IoCProvider.Resolve<IStorageService>().GetFilesFromDirectoryAsync(folder);

            foreach (var file in files)
            {
                try
                {
                    if (shouldHaveOrderNumber)
                    {
                        // Only the number-checking variant deserializes the file. Content that
                        // fails to parse throws into the per-file catch, so that file is kept.
                        var storedOrder = JsonConvert.DeserializeObject<StoredOrder>(file.Value);
                        if (string.IsNullOrWhiteSpace(storedOrder?.Order?.OrderNumber))
                        {
                            continue;
                        }
                    }

                    // The stored key is split into directory, name and extension because
                    // DeleteFileAsync takes them separately. Errors are swallowed per file so the
                    // loop goes on to the remaining files.
                    await MvvmCross.Mvx.IoCProvider.Resolve<IStorageService>().DeleteFileAsync(Path.GetDirectoryName(file.Key), Path.GetFileNameWithoutExtension(file.Key), Path.GetExtension(file.Key));
                }
                catch
                {
                    // Ignored
                }
            }
        }

        private async Task<Dictionary<string, string>> ReadOrderFiles(object value)
        {
            // value is OrderStatus -> convert to OrderStatus else Order
            var status = GetOrderStatus(value);

            try
            {
                // A valid status reads its subfolder. A missing status reads the whole Orders
                // folder. On failure the error is logged and null is returned, which
                // ReadOrdersSingle replaces with an empty set.
                var folder = status.HasValue ? Path.Combine(Folder.Orders, $"{status}") : Folder.Orders;
                return await MvvmCross.Mvx.IoCProvider.Resolve<IStorageService>().GetFilesFromDirectoryAsync(folder);
            }
            catch (Exception ex)
            {
                Log.Error("Error in ReadOrders (RPC)", ex);
                return null;
            }
        }
    }
}
