/*
 * Configures MvvmCross start-up for the Android client: MvvmCross calls these overrides while
 * initialising, and they register the core services, plugins, presenter, converter and view
 * assemblies and custom TextView bindings in the IoC container. The presenter gets a handler that
 * responds to a back-stack clearing hint. Separately, a static map lets activities publish
 * themselves under a view model type so other code can look them up by that type.
 */
using Acr.UserDialogs;

using Android.App;
using Android.Content;
using Android.Widget;

using Microsoft.AppCenter;
using Microsoft.AppCenter.Analytics;
using Microsoft.AppCenter.Crashes;

using MvvmCross;
using MvvmCross.Binding;
using MvvmCross.Binding.Bindings.Target.Construction;
using MvvmCross.Droid.Support.V7.AppCompat;
using MvvmCross.Droid.Support.V7.AppCompat.Widget;
using MvvmCross.Droid.Support.V7.RecyclerView;
using MvvmCross.IoC;
using MvvmCross.Localization;
using MvvmCross.Platforms.Android.Binding.Views;
using MvvmCross.Platforms.Android.Core;
using MvvmCross.Platforms.Android.Presenters;
using MvvmCross.Plugin;
using MvvmCross.Plugin.File;
using MvvmCross.Plugin.ResourceLoader;
using MvvmCross.ViewModels;
using MvvmCross.Views;

using Ixrono.App4Sales.Client.Core;
using Ixrono.App4Sales.Client.Core.Interfaces;
using Ixrono.App4Sales.Client.Droid.Bindings;
using Ixrono.App4Sales.Client.Droid.Services;
using Ixrono.App4Sales.Client.Droid.ValueConverters;
using Ixrono.App4Sales.Client.Droid.Views;
using Ixrono.App4Sales.Client.Models;
using Ixrono.MvvmcrossEx.Plugins;
using Ixrono.MvvmcrossEx.Plugins.Droid;

using System;
using System.Collections.Generic;
using System.Reflection;

namespace Ixrono.App4Sales.Client.Droid
{
    public class Setup : MvxAndroidSetup
    {
        private NavigationStackHandler _backStackHandler;
        /// <summary>
        /// Static, so it is shared by every Setup and its static helpers; it holds at most one
        /// Activity per view model type, and each activity stays referenced until its entry is
        /// removed or replaced.
        /// </summary>
        private static Dictionary<Type, Activity> ViewModelActivityMap = new Dictionary<Type, Activity>();

        /// <summary>
        /// App4Sales Setup constructor.
        /// </summary>
        public Setup()
        {
            // Starts App Center analytics and crash reporting when Setup is constructed, ahead of
            // the MvvmCross initialisation steps below.
            AppCenter.Start("YOUR_APPCENTER_APP_SECRET",
                     typeof(Analytics), typeof(Crashes));
        }

        protected override IEnumerable<Assembly> ValueConverterAssemblies
        {
            get
            {
                // Keeps the base converter assemblies and adds the assemblies that contain the
                // localisation converter and the icon-to-drawable converter.
                List<Assembly> valueConverterAssemblies = new List<Assembly>();
                valueConverterAssemblies.AddRange(base.ValueConverterAssemblies);
                valueConverterAssemblies.Add(typeof(MvxLanguageConverter).Assembly);
                valueConverterAssemblies.Add(typeof(A4SIconToDrawableValueConverter).Assembly);

                return valueConverterAssemblies;
            }
        }
        protected override IEnumerable<Assembly> AndroidViewAssemblies
        {
            get
            {
                // Adds the support and RecyclerView libraries so their widget types can be
                // resolved; the same list is handed to the presenter.
                var viewAssemblies = new List<Assembly>(base.AndroidViewAssemblies);
                viewAssemblies.Add(typeof(Android.Support.Design.Widget.NavigationView).Assembly);
                viewAssemblies.Add(typeof(Android.Support.Design.Widget.FloatingActionButton).Assembly);
                viewAssemblies.Add(typeof(Android.Support.V7.Widget.Toolbar).Assembly);
                viewAssemblies.Add(typeof(Android.Support.V4.Widget.DrawerLayout).Assembly);
                viewAssemblies.Add(typeof(Android.Support.V4.View.ViewPager).Assembly);
                viewAssemblies.Add(typeof(MvxRecyclerView).Assembly);
                viewAssemblies.Add(typeof(MvxListView).Assembly);
                return viewAssemblies;
            }
        }

        protected override IMvxApplication CreateApp()
        {
            //Replacing the files plugin
            Mvx.IoCProvider.RegisterType<IMvxFileStore, SDCardFileStore>();

            // Each lazy singleton is built on the first resolve of its own interface, so the two
            // registrations create their ClientService instances separately.
            Mvx.IoCProvider.LazyConstructAndRegisterSingleton<Ixrono.MvvmcrossEx.Core.IClientService, ClientService>();
            Mvx.IoCProvider.LazyConstructAndRegisterSingleton<Ixrono.App4Sales.Client.Core.Interfaces.IA4SClientService, ClientService>();

            return new Ixrono.App4Sales.Client.Core.App();
        }

        protected override void InitializeApp(IMvxPluginManager pluginManager, IMvxApplication app)
        {
            base.InitializeApp(pluginManager, app);

        }

        protected override IMvxAndroidViewPresenter CreateViewPresenter()
        {
            var presenter = new MvxCustomPresenter(AndroidViewAssemblies);
            // The same presenter object is registered as ICurrentViewModel, so both roles share
            // one instance.
            Mvx.IoCProvider.RegisterSingleton<ICurrentViewModel>(presenter);

            // Register our method to be called, when our app get back to the 'first' page
            _backStackHandler = new NavigationStackHandler(ApplicationContext, typeof(MainView));
            // When a ClearBackstackHintA4S is shown, the presenter passes it to the handler, which
            // was created with the application context and MainView as its first page.
            presenter.AddPresentationHintHandler<ClearBackstackHintA4S>(_backStackHandler.HandleClearBackstackHint);

            return presenter;
        }

        public override void LoadPlugins(IMvxPluginManager pluginManager)
        {
            //Override the native loaded UserDialogs laoder that crashes the app at launch
            Mvx.IoCProvider.RegisterSingleton<IUserDialogs>(() => { return Acr.UserDialogs.UserDialogs.Instance; });

            //Optimizer plugin
            Mvx.IoCProvider.RegisterSingleton<IAppInfoPlugin>(new AppInfoPlugin());
            // Each plugin is created immediately and registered as a singleton before the base
            // plugin loading runs.
            Mvx.IoCProvider.RegisterSingleton<IConnectivityPlugin>(new ConnectivityPlugin());
            Mvx.IoCProvider.RegisterSingleton<IDeviceInfoPlugin>(new DeviceInfoPlugin());
            Mvx.IoCProvider.RegisterSingleton<INavigationPlugin>(new NavigationPlugin());
            Mvx.IoCProvider.RegisterSingleton<IGeoLocationPlugin>(new GeoLocationPlugin());
            Mvx.IoCProvider.RegisterSingleton<IFileViewerPlugin>(new FileViewerPlugin());

            // Called after the registrations so the custom UserDialogs factory is already in
            // place.
            base.LoadPlugins(pluginManager);
        }

        protected override IMvxIocOptions CreateIocOptions()
        {
            // Limits property injection to properties marked with the MvxInject attribute.
            return new MvxIocOptions { PropertyInjectorOptions = MvxPropertyInjectorOptions.MvxInject };
        }

        protected override void FillTargetFactories(IMvxTargetBindingFactoryRegistry registry)
        {
            // Each factory binds a custom target property name on TextView; the two drawable
            // bindings differ only in the flag, true for the right side and false for the left.
            registry.RegisterFactory(new MvxCustomBindingFactory<TextView>("FontIsSelected", textView => new FontFamilyBinding(textView)));
            registry.RegisterFactory(new MvxCustomBindingFactory<TextView>("FontUnderline", textView => new FontUnderlineBinding(textView)));
            registry.RegisterFactory(new MvxCustomBindingFactory<TextView>("EmailLink", textView => new EmailLinkBinding(textView)));
            registry.RegisterFactory(new MvxCustomBindingFactory<TextView>("TranslatedText", textView => new TranslatedTextBinding(textView)));
            registry.RegisterFactory(new MvxCustomBindingFactory<TextView>("DrawableRight", textView => new DrawableBinding(textView, true)));
            registry.RegisterFactory(new MvxCustomBindingFactory<TextView>("DrawableLeft", textView => new DrawableBinding(textView, false)));

            // AppCompat factories are added after the custom ones and before those of the base
            // class.
            MvxAppCompatSetupHelper.FillTargetFactories(registry);

            base.FillTargetFactories(registry);
        }

        public static void AddViewModelMapping<TViewModel>(Activity activity)
        {
            // A second call for the same view model type replaces the stored activity instead of
            // throwing, so registering A and then B leaves only B.
            if (ViewModelActivityMap.ContainsKey(typeof(TViewModel)))
            {
                ViewModelActivityMap[typeof(TViewModel)] = activity;
                return;
            }
            ViewModelActivityMap.Add(typeof(TViewModel), activity);
        }

        public static void RemoveViewModelMapping<TViewModel>()
        {
            // Removing a type that has no entry does nothing.
            ViewModelActivityMap.Remove(typeof(TViewModel));
        }


        public static Activity GetActivityByViewModel(Type viewModelType)
        {
            // Returns null when no activity is registered for the type.
            if (ViewModelActivityMap.ContainsKey(viewModelType))
                return ViewModelActivityMap[viewModelType];
            return null;
        }
    }
}
