using Acr.UserDialogs;
using MvvmCross;
using MvvmCross.IoC;
using MvvmCross.Plugin.Messenger;
using MvvmCross.ViewModels;
using MvvmCross.Plugin;
using Ixrono.App4Sales.Client.Models;
using Ixrono.App4Sales.Client.Core.ViewModels;
using Ixrono.MvvmcrossEx.Core;

namespace Ixrono.App4Sales.Client.Core
{
    /// <summary>
    /// The application.
    /// </summary>
    public class App : MvxApplication
    {
        /// <summary>
        /// Gets or sets a value indicating whether the user dialogs are initialized.
        /// We have to wait for some initialization until we can work with <see cref="UserDialogs.Instance"/>.
        /// </summary>
        public static bool UserDialogsInitialized { get; set; }

        public override void Initialize()
        {
            // Every creatable type ending in "Service" is resolved through its interfaces as a
            // lazy singleton.
            CreatableTypes()
                .EndingWith("Service")
                .AsInterfaces()
                .RegisterAsLazySingleton();

            // Settings types are registered by their concrete type, one shared instance each.
            CreatableTypes()
                .EndingWith("Settings")
                .AsTypes()
                .RegisterAsLazySingleton();

            // The dialogs instance is fetched when first resolved, not at registration, since it
            // needs platform setup first.
            Mvx.IoCProvider.RegisterSingleton<IUserDialogs>(() => UserDialogs.Instance);

            MvvmcrossEx.Core.App.Initialize(Languages.SupportedLanguages, Languages.English);
            // The start object resolves the application and navigation service in its constructor,
            // so registration must come first.
            RegisterAppStart(new CustomAppStart());
        }

        public override void LoadPlugins(IMvxPluginManager pluginManager)
        {
            base.LoadPlugins(pluginManager);
        }
    }
}
