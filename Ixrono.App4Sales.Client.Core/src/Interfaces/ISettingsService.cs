/*
 * Exposes the settings groups and user settings, raises SettingsChanged, and can save one settings
 * object, reset all of them or save the App4Customers group.
 */
using Ixrono.App4Sales.Client.Core.Settings;
using Ixrono.App4Sales.Client.Models;
using System;
using System.Threading.Tasks;

namespace Ixrono.App4Sales.Client.Core.Interfaces
{
    public interface ISettingsService
    {
        event EventHandler SettingsChanged;

        CatalogSettings CatalogSettings { get; }
        GeneralSettings GeneralSettings { get; }
        OrderSettings OrderSettings { get; }
        ConnectionSettings ConnectionSettings { get; }
        App4CustomersSettings App4CustomersSettings { get; }

        UserSettings UserSettings { get; }

        /// <summary>
        /// TSettings must be a reference type with a public parameterless constructor.
        /// </summary>
        Task SaveChanges<TSettings>(TSettings settings) where TSettings : class, new();

        void ResetSettings();
        Task SaveA4CSettings(App4CustomersSettings app4CustomersSettings);
    }
}
