/*
 * Registers the shared services in the MvvmCross IoC container; this must run before anything
 * resolves them.
 */
using System.Collections.Generic;
using Ixrono.MvvmcrossEx.Core.Interfaces;
using Ixrono.MvvmcrossEx.Core.Services;
using Ixrono.MvvmcrossEx.Models;
using MvvmCross;
using MvvmCross.Plugin.JsonLocalization;

namespace Ixrono.MvvmcrossEx.Core
{
    /// <summary>
    /// Registers the library's services: the REST and RPC clients and the text provider.
    /// </summary>
    public static class App
    {
        public static void Initialize(List<AppLanguage> supportedLanguages, AppLanguage defaultLanguage)
        {
            // The lazy registrations create each service on its first resolve and reuse it
            // afterwards.
            Mvx.IoCProvider.LazyConstructAndRegisterSingleton<IRestService, RestService>();
            Mvx.IoCProvider.LazyConstructAndRegisterSingleton<IRPCService, RPCService>();
            // StringExtensions.Translate casts the resolved builder to TextProviderBuilder, so
            // registering a different builder type here makes every translation return its key
            // unchanged.
            Mvx.IoCProvider.RegisterSingleton<IMvxTextProviderBuilder>(() => new TextProviderBuilder(supportedLanguages, defaultLanguage));
        }
    }
}
