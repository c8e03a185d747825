using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using Acr.UserDialogs;
using Android.App;
using Android.Widget;
using Ixrono.App4Sales.Client.Core.Interfaces;
using Ixrono.App4Sales.Client.Core.Services;
using Ixrono.App4Sales.Client.Core.Settings;
using Ixrono.App4Sales.Client.Models;
using MvvmCross;

namespace App4Sales.Tests
{
    /// <summary>The app on the device stand-in, used as a person uses it: started, its views tapped and typed into, its dialogs answered.</summary>
    public static class Device
    {
        /// <summary>
        /// Starts the app. A device starts it in a new process; the tests start it again in theirs, so the app's static fields
        /// that hold a service of an earlier start are given this start's service once it is set up.
        /// </summary>
        public static void Launch(string dataFolder)
        {
            ActivityThread.Launch(typeof(Ixrono.App4Sales.Client.Droid.Setup).Assembly, Path.Combine(AppContext.BaseDirectory, "Resources"), dataFolder);
            ActivityThread.Do(() =>
            {
                var assemblies = new[] { typeof(Ixrono.App4Sales.Client.Droid.Setup), typeof(IStorageService), typeof(Ixrono.MvvmcrossEx.Core.App) }.Select(t => t.Assembly);
                foreach (var field in assemblies.SelectMany(a => a.GetTypes()).Where(t => !t.ContainsGenericParameters)
                             .SelectMany(t => t.GetFields(BindingFlags.Static | BindingFlags.NonPublic | BindingFlags.Public))
                             .Where(f => !f.IsInitOnly && !f.IsLiteral && f.FieldType.IsInterface && Mvx.IoCProvider.CanResolve(f.FieldType)))
                {
                    field.SetValue(null, Mvx.IoCProvider.Resolve(field.FieldType));
                }
            });
        }

        /// <summary>Waits until the app shows what the test expects, as a person waits for the screen.</summary>
        public static T Until<T>(Func<T> read, int seconds = 30) where T : class
        {
            var end = DateTime.Now.AddSeconds(seconds);
            T value;
            while ((value = OnMainThread(read)) == null && DateTime.Now < end)
            {
                System.Threading.Thread.Sleep(50);
            }

            return value;
        }

        /// <summary>Waits on the test's own thread until the app's services give what the test expects; they may wait for the main thread.</summary>
        public static bool Eventually(Func<bool> condition, int seconds = 30)
        {
            var end = DateTime.Now.AddSeconds(seconds);
            while (!condition() && DateTime.Now < end)
            {
                System.Threading.Thread.Sleep(100);
            }

            return condition();
        }

        /// <summary>Searches with the toolbar's search view, as a person types and submits.</summary>
        public static void Search(string text) => ActivityThread.Do(() =>
            ((Android.Support.V7.Widget.SearchView)ActivityThread.Top.OptionsMenu.FindItem(ActivityThread.ResourceId("@id/menu_search")).ActionView).SetQuery(text, submit: true));

        /// <summary>Taps the toolbar's menu item with that id, as the device's "menu ID".</summary>
        public static void Menu(string id) => ActivityThread.Do(() => ActivityThread.Top.OnOptionsItemSelected(ActivityThread.Top.OptionsMenu.FindItem(ActivityThread.ResourceId("@id/" + id))));

        /// <summary>What the app handed to other apps, each its data and type.</summary>
        public static string[] Intents()
        {
            lock (ActivityThread.ExternalIntents)
            {
                return ActivityThread.ExternalIntents.Select(i => $"{i.Data} {i.MimeType}".Trim()).ToArray();
            }
        }

        /// <summary>Taps the icon of the relation card's action at that position (0 Creditcard, 1 Orders, 2 Customer card).</summary>
        public static void Action(int index)
        {
            Until(() => Texts("item_detail_actions_container") is { Length: 3 } t ? t : null);
            ActivityThread.Do(() => ActivityThread.Tap(All(ActivityThread.FindView("item_detail_actions_container")).OfType<ImageButton>().ElementAt(index)));
        }

        public static System.Collections.Generic.IEnumerable<Android.Views.View> All(Android.Views.View view) => view is Android.Views.ViewGroup group ? group.Children.SelectMany(All).Prepend(view) : new[] { view };

        public static T OnMainThread<T>(Func<T> read)
        {
            T value = default;
            Android.OS.Looper.MainLooper.Send(_ => value = read(), null);
            return value;
        }

        /// <summary>The top screen once it is a TView.</summary>
        public static TView Screen<TView>() where TView : Activity => Until(() => ActivityThread.Top as TView);

        public static void Type(string id, string text) => ActivityThread.Do(() => ((TextView)ActivityThread.FindView(id)).Text = text);

        /// <summary>Taps the index-th view with that id, as the device's "tap ID N".</summary>
        public static void Tap(string id, int index = 0) => ActivityThread.Do(() => ActivityThread.Tap(ActivityThread.FindViews(id)[index]));

        /// <summary>Taps the item at a position of a list, as the device's "item ID N".</summary>
        public static void Item(string id, int position) => ActivityThread.Do(() =>
        {
            if (ActivityThread.FindView(id) is AdapterView list)
            {
                list.PerformItemClick(position);
            }
            else
            {
                ActivityThread.Tap(((Android.Views.ViewGroup)ActivityThread.FindView(id)).GetChildAt(position));
            }
        });

        /// <summary>The texts of the text views in and under the view with that id, in the order of the tree.</summary>
        public static string[] Texts(string id) => OnMainThread(() => ActivityThread.FindView(id) is { } root ? All(root).OfType<TextView>().Select(t => t.Text).ToArray() : new string[0]);

        public static string Text(string id, int index = 0) => OnMainThread(() => (ActivityThread.FindViews(id).ElementAtOrDefault(index) as TextView)?.Text);

        /// <summary>Waits for a dialog of that kind (alert, confirm...), answers it and gives its message.</summary>
        public static string Answer(string kind, bool ok = true)
        {
            var dialog = Until(() => UserDialogs.Open.ToList().LastOrDefault(d => d.Kind == kind));
            ActivityThread.Do(() => dialog?.Answer(ok));
            return dialog?.Message;
        }

        private static readonly System.Collections.Concurrent.ConcurrentDictionary<string, Lazy<Task<string>>> Templates = new System.Collections.Concurrent.ConcurrentDictionary<string, Lazy<Task<string>>>();

        /// <summary>
        /// A new device folder with the server's data, loaded as ../shared/try/seed loads it: the administration
        /// stored through the app, then the sync's own steps that stand behind the licence check.
        /// </summary>
        public static string Seeded(ServerFixture server, string administration = "Demo")
        {
            var folder = Path.Combine(Path.GetTempPath(), "app4sales-" + Guid.NewGuid());
            var template = Templates.GetOrAdd(administration, name => new Lazy<Task<string>>(() => Task.Run(() => SeedTemplate(server.Url[..^"Demo".Length], name)))).Value.Result;
            foreach (var file in Directory.GetFiles(template, "*", SearchOption.AllDirectories))
            {
                var copy = Path.Combine(folder, Path.GetRelativePath(template, file));
                Directory.CreateDirectory(Path.GetDirectoryName(copy));
                File.Copy(file, copy);
            }

            return folder;
        }

        private static async Task<string> SeedTemplate(string url, string administration)
        {
            var folder = Path.Combine(Path.GetTempPath(), "app4sales-seed-" + Guid.NewGuid());
            Launch(folder);
            Until(() => ActivityThread.Top?.GetType().Name == "LoginView" ? "login" : null);
            Task<bool> stored = null;
            ActivityThread.Do(() => stored = Mvx.IoCProvider.Resolve<IStorageService>().StoreAdministrationAsync(new Administration(administration, "rep", "secret", url, true), true));
            await stored;

            var sync = (SynchronizationService)Mvx.IoCProvider.Resolve<ISynchronizationService>();
            var settings = new SynchronizationSettings(true, false);
            typeof(SynchronizationService).GetField("_synchronizationSettings", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(sync, settings);
            Task Step(string name, params object[] arguments)
            {
                var method = typeof(SynchronizationService).GetMethod(name, BindingFlags.NonPublic | BindingFlags.Instance);
                return (Task)(method.IsGenericMethodDefinition ? method.MakeGenericMethod(typeof(Dashboard)) : method).Invoke(sync, arguments);
            }

            await Step("SyncUserProfile");
            await Step("SyncItems");
            await Step("SyncItemPictures");
            await Step("SyncCustomers");
            await Step("SyncBatch", Routes.Dashboards, settings.Dashboards, null, null, true, Folder.CustomersDashboards);
            await Step("SyncLookbooks");
            var storage = Mvx.IoCProvider.Resolve<IStorageService>();
            await storage.RefreshCacheAsync();
            await storage.StoreObjectAsync(sync.SynchronizationResult);
            return folder;
        }
    }
}
