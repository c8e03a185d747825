/*
 * Checks the home screen, the side menu and the lookbook on data seeded from the shared server,
 * driving the app through the Device helpers. StartSeeded returns the MainView so tests can read
 * its view model, such as the menu entries, on the main thread. Image reads an ImageView's source,
 * and Tiles polls until at least one "name" text is shown. These screens load asynchronously, so
 * every check waits or runs on the main thread.
 */
using System;
using System.Linq;
using Android.App;
using Ixrono.App4Sales.Client.Core.Interfaces;
using Ixrono.App4Sales.Client.Core.ViewModels;
using Ixrono.App4Sales.Client.Droid.Views;
using Ixrono.MvvmcrossEx.Core.Extensions;
using MvvmCross;
using Xunit;
using static App4Sales.Tests.Device;

namespace App4Sales.Tests
{
    /// <summary>The home screen, the side menu and the lookbook on the synced data.</summary>
    [Collection("Server")]
    public class HomeAndLookbookTests
    {
        private readonly ServerFixture _server;

        public HomeAndLookbookTests(ServerFixture server)
        {
            _server = server;
        }

        private MainView StartSeeded()
        {
            Launch(Seeded(_server));
            return Screen<MainView>();
        }

        /// <summary>
        /// Runs on the main thread and returns null when the view is missing or isn't an ImageView,
        /// so the EndsWith checks fail instead of throwing a cast error.
        /// </summary>
        private static string Image(string id) => OnMainThread(() => (ActivityThread.FindView(id) as Android.Widget.ImageView)?.Source);

        /// <summary>
        /// Polls until at least one tile name is shown. An empty name still counts as a tile, which
        /// the mood-picture-name test relies on.
        /// </summary>
        private static string[] Tiles() => Until(() => ActivityThread.FindViews("name").Select(v => ((Android.Widget.TextView)v).Text).ToArray() is { Length: > 0 } names ? names : null);

        [Fact]
        public void TheHomeScreenShowsTheLogoAdditionAndFooterOfTheSyncedProfile()
        {
            StartSeeded();

            // Only the path endings are compared, so the images are matched by their synced names
            // wherever they are stored.
            Assert.EndsWith("Images/AdditionalImage.jpg", Image("menu_addition_image_left"));
            Assert.EndsWith("Images/Footer.jpg", Image("footer_bottom_image"));
            Assert.EndsWith("Images/Logo.jpg", Image("iv_ToolbarImage"));
            Assert.Empty(ActivityThread.Errors);
        }

        [Fact]
        public void EveryEntryOfTheSideMenuOpensItsScreen()
        {
            var main = StartSeeded();
            Assert.Equal("Demo - rep", Text("nav_administration"));

            // The titles are read with their view model types, in menu order. That order fixes the
            // indices used elsewhere, such as 1 for Order, 6 for the Summer lookbook and 7 for
            // Order history.
            var entries = OnMainThread(() => main.ViewModel.Menu.Select(m => (m.Title, m.ViewModelType)).ToList());
            Assert.Equal(new[] { "Home", "Order", "Stored orders", "Customers", "New customer", "Catalogue", "Summer", "Order history", "Settings" }, entries.Select(e => e.Title));
            // Taps each entry by index and waits until the top view's view model has that entry's
            // type, so every menu entry is checked to open its own screen.
            for (var i = 0; i < entries.Count; i++)
            {
                Item("lstNavigation", i);
                var expected = entries[i].ViewModelType;
                Assert.NotNull(Until(() => ((MvvmCross.Views.IMvxView)ActivityThread.Top).ViewModel?.GetType() == expected ? "shown" : null));
            }

            Assert.Empty(ActivityThread.Errors);
        }

        [Fact]
        public void TheLookbookOpensSubEditionsAndMoodPicturesAndBackReturnsThroughTheEditions()
        {
            StartSeeded();
            Item("lstNavigation", 6);
            var lookbook = Screen<LookbookView>();
            Assert.Equal(new[] { "Beach" }, Tiles());
            // The Beach edition tile shows the image of edition 2.
            Assert.EndsWith("Images/Editions/2.jpg", Image("image"));

            // Tapping the edition opens its mood pictures in the same LookbookView. Back then
            // returns to the sub-editions instead of closing the view.
            Tap("image");
            Assert.NotNull(Until(() => Tiles().SequenceEqual(new[] { "Beach look" }) ? "mood pictures" : null));
            ActivityThread.Do(() => lookbook.OnBackPressed());
            Assert.NotNull(Until(() => Tiles().SequenceEqual(new[] { "Beach" }) ? "sub-editions" : null));

            // Calling the handler with a null mood picture shows the CouldNotLoadMoodPicture
            // alert.
            ActivityThread.Do(() => _ = lookbook.ViewModel.OnMoodPictureClicked(null));
            Assert.Equal("CouldNotLoadMoodPicture".Translate(), Answer("alert"));
        }

        [Fact]
        public void MoodPictureNamesShowOnlyWhenTheSettingIsOn()
        {
            StartSeeded();
            ActivityThread.Do(() => Mvx.IoCProvider.Resolve<ISettingsService>().GeneralSettings.ShowMoodPictureName = false);
            Item("lstNavigation", 6);
            Screen<LookbookView>();

            // With the setting off there is still one tile, but its name text is empty.
            Assert.Equal(new[] { string.Empty }, Tiles());
        }

        [Fact]
        public void AMoodPictureOpensTheCatalogueOfItsLinkedItems()
        {
            StartSeeded();
            Item("lstNavigation", 6);
            Screen<LookbookView>();
            Tap("image");
            Until(() => Tiles().SequenceEqual(new[] { "Beach look" }) ? "mood pictures" : null);

            // The second tap opens the catalogue of the mood picture's linked items, here only
            // A100. The title carries the mood picture's name.
            Tap("image");
            var catalog = Screen<CatalogView>();
            Assert.NotNull(Until(() => catalog.ViewModel.Items?.Count > 0 ? "loaded" : null));
            Assert.Equal(new[] { "A100" }, Until(() => ActivityThread.FindViews("itemCode").Select(v => ((Android.Widget.TextView)v).Text).ToArray()));
            Assert.Equal("Beach look - 1", Text("toolbar_title"));
        }

        [Fact]
        public void AHomeEditionIsTheFirstScreenAndTheHomeEntry()
        {
            // Launching with "Shop" starts on the lookbook edition instead of MainView.
            Launch(Seeded(_server, "Shop"));
            var lookbook = Screen<LookbookView>();
            Assert.Equal(new[] { "Beach" }, Tiles());

            // Back on this home edition leaves the same LookbookView on top, and the menu's Home
            // entry points to LookBookViewModel.
            ActivityThread.Do(() => lookbook.OnBackPressed());
            Assert.Same(lookbook, ActivityThread.Top);
            Assert.Equal(typeof(LookBookViewModel), OnMainThread(() => lookbook.ViewModel.Menu.First(m => m.Title == "Home").ViewModelType));
        }
    }
}
