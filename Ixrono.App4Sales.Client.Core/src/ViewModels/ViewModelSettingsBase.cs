/*
 * Gives settings view models a SaveChanges helper that passes any settings object to the settings
 * service.
 */
using MvvmCross.ViewModels;
using Ixrono.App4Sales.Client.Core.Interfaces;
using Ixrono.App4Sales.Client.Core.Settings;
using Ixrono.MvvmcrossEx.Core.Extensions;
using System;

namespace Ixrono.App4Sales.Client.Core.ViewModels
{
    public class ViewModelSettingsBase : A4SViewModelBase
    {
        /// <summary>
        /// Being async void, it returns at the first await, so callers can't wait for the save or
        /// catch its exceptions.
        /// </summary>
        protected virtual async void SaveChanges<TObject>(TObject settings)
            where TObject : class, new()
        {
            await SettingsService.SaveChanges<TObject>(settings);
        }
    }
}
