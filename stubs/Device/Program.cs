// Stand-in for the Android device (host side): it starts the app's MainLauncher activity with its files in the data
// folder, prints the screen as text after each step, and reads a person's actions from standard input:
//   tap ID [N] | hold ID [N] | hold-item ID N | scan CODE | photo [FILE] | pick [FILE] | draw X,Y X,Y... | type ID TEXT | item ID N [K] | menu ID | back | answer ok|cancel | quit
// A field (a text that takes a tap too), switch or list without an id name is named @N (the N-th such on screen).
// Usage: dotnet run --project stubs/Device -- DATA_FOLDER [--position LATITUDE,LONGITUDE]
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using Acr.UserDialogs;
using Android.App;
using Android.Locations;
using Android.Support.V7.Widget;
using Android.Text;
using Android.Views;
using Android.Widget;

// Runs the app as a text console: it launches the assembly with the data folder, prints the
// screen, then reads one action per input line, runs it inside ActivityThread.Do and prints the
// screen again, while an empty line only reprints and "quit" or the end of input stops. Each Print
// empties the toast, external-intent and error lists after writing them, so each one appears once.
// A field named @N in a command is looked up in a fresh Screen.Inputs() list, while the names
// printed come from the list saved at the last Print.
var dataFolder = Path.GetFullPath(args.FirstOrDefault(a => !a.StartsWith("--")) ?? "device-data");
var position = Array.IndexOf(args, "--position");
if (position >= 0 && position + 1 < args.Length)
{
    var latLon = args[position + 1].Split(',').Select(x => double.Parse(x, CultureInfo.InvariantCulture)).ToArray();
    // Android's Location constructor takes a provider name, but this stub location is built
    // without one and gets only a latitude and a longitude.
    LocationManager.DevicePosition = new Location { Latitude = latLon[0], Longitude = latLon[1] };
}

Directory.CreateDirectory(dataFolder);
ActivityThread.Launch(typeof(Ixrono.App4Sales.Client.Droid.Setup).Assembly, Path.Combine(AppContext.BaseDirectory, "Resources"), dataFolder);
Screen.Print();
string line;
while ((line = Console.ReadLine()) != null)
{
    var words = line.Trim().Split(' ', 3, StringSplitOptions.RemoveEmptyEntries);
    if (words.Length == 0)
    {
        Screen.Print();
        continue;
    }

    if (words[0] == "quit")
    {
        break;
    }

    ActivityThread.Do(() =>
    {
        var view = words.Length > 1 ? words[1].StartsWith('@') ? Screen.Inputs().ElementAtOrDefault(int.Parse(words[1][1..])) : ActivityThread.FindView(words[1]) : null;
        if ((words[0] == "tap" || words[0] == "hold") && words.Length > 2 && int.TryParse(words[2], out var nth))
        {
            view = ActivityThread.FindViews(words[1]).ElementAtOrDefault(nth);
        }

        // "item ID N K": the N-th item of the K-th view with that id, as the rows' spinners of one list.
        var position = words.Length > 2 ? words[2].Split(' ') : null;
        if (words[0] == "item" && position?.Length > 1)
        {
            view = ActivityThread.FindViews(words[1]).ElementAtOrDefault(int.Parse(position[1]));
        }

        var actionMode = ActivityThread.Top?.CurrentActionMode;
        var actionItem = words.Length > 1 ? actionMode?.Menu.FindItem(ActivityThread.ResourceId("@id/" + words[1])) : null;
        var menuItem = words.Length > 1 ? ActivityThread.Top?.OptionsMenu?.FindItem(ActivityThread.ResourceId("@id/" + words[1])) : null;
        switch (words[0])
        {
            case "tap" when view != null:
                ActivityThread.Tap(view);
                break;
            case "hold" when view != null:
                ActivityThread.Hold(view);
                break;
            case "tap" when actionItem != null:
            case "menu" when actionItem != null:
                actionMode.Click(actionItem);
                break;
            case "tap" when menuItem != null:
            case "menu" when menuItem != null:
                ActivityThread.Top.OnOptionsItemSelected(menuItem);
                break;
            case "type" when view is TextView text:
                text.Text = words.Length > 2 ? words[2] : string.Empty;
                break;
            case "type" when menuItem?.ActionView is SearchView search:
                search.SetQuery(words.Length > 2 ? words[2] : string.Empty, submit: true);
                break;
            case "hold-item" when view is ViewGroup group:
                ActivityThread.Hold(group.GetChildAt(int.Parse(words[2])));
                break;
            case "item" when view is Mapsui.UI.Android.MapControl map:
                map.Tap(map.Markers[int.Parse(position[0])]);
                break;
            case "item" when view is AdapterView list:
                // Android's AdapterView.PerformItemClick takes the item's view, position and id,
                // but this stub takes only the position.
                list.PerformItemClick(int.Parse(position[0]));
                break;
            case "item" when view is ViewGroup group && group.GetChildAt(int.Parse(position[0])) is { } child:
                Screen.All(child).FirstOrDefault(v => v.PerformClick());
                break;
            case "scan" when words.Length > 1 && ZXing.Mobile.CameraPreviewView.Scanning?.Context == ActivityThread.Top:
                ZXing.Mobile.CameraPreviewView.Scanning.Show(words[1]);
                break;
            case "draw" when words.Length > 1 && ActivityThread.Windows().Append(ActivityThread.Top?.ContentView).SelectMany(Screen.All).OfType<Xamarin.Controls.SignaturePadView>().FirstOrDefault() is { } pad:
                pad.Draw(line.Split(' ', StringSplitOptions.RemoveEmptyEntries).Skip(1)
                    .Select(p => p.Split(',')).Select(p => new System.Drawing.PointF(float.Parse(p[0], CultureInfo.InvariantCulture), float.Parse(p[1], CultureInfo.InvariantCulture))));
                break;
            case "pick":
                ActivityThread.ReturnResult(words.Length > 1 ? Path.GetFullPath(words[1]) : null);
                break;
            case "photo":
                Android.Hardware.Camera.Shown = words.Length > 1 ? Path.GetFullPath(words[1]) : null;
                break;
            case "back" when actionMode != null:
                actionMode.Finish();
                break;
            case "back" when ActivityThread.Popups.LastOrDefault(p => p.Owner == ActivityThread.Top) is PopupWindow popup:
                popup.Dismiss();
                break;
            case "back":
                ActivityThread.Top?.OnBackPressed();
                break;
            case "answer" when UserDialogs.Open.ToList().Count == 0 && ActivityThread.Dialogs.LastOrDefault() is Dialog dialog:
                dialog.Answer(words.Length > 1 ? words[1] : "ok");
                break;
            case "answer":
                UserDialogs.Open.ToList().LastOrDefault()?.Answer(words.Length > 1 && words[1] == "ok");
                break;
            default:
                Console.WriteLine($"? {line}");
                break;
        }
    });
    Screen.Print();
}

/// <summary>The screen as text: the top activity's views, its menu, open dialogs, toasts and what went to other apps.</summary>
static class Screen
{
    private static List<View> _inputs = new List<View>();

    public static IEnumerable<View> All(View view) => view is ViewGroup group ? group.Children.SelectMany(All).Prepend(view) : new[] { view };

    /// <summary>The fields (a text that takes a tap too, as a date field), switches and lists on screen that have no id name, which the device names @0, @1...</summary>
    public static List<View> Inputs() => ActivityThread.Windows().Append(ActivityThread.Top?.ContentView).Where(v => v != null).SelectMany(All)
        .Where(v => (v is EditText || v is CompoundButton || v is Spinner || v is TextView { HasOnClickListeners: true } and not Button) && (v.Id == -1 || ActivityThread.ResourceName(v.Id) == null)).ToList();

    public static void Print()
    {
        _inputs = Inputs();
        var activity = ActivityThread.Top;
        Console.WriteLine($"== {activity?.GetType().Name ?? "(no activity)"}");
        if (activity?.ContentView != null)
        {
            Describe(activity.ContentView, 1);
        }

        lock (ActivityThread.Popups)
        {
            ActivityThread.Popups.Where(p => p.Owner == activity).ToList().ForEach(p =>
            {
                Console.WriteLine("popup:");
                Describe(p.ContentView, 1);
            });
        }

        lock (ActivityThread.Dialogs)
        {
            ActivityThread.Dialogs.ToList().ForEach(d =>
            {
                Console.WriteLine($"dialog: {d.Title}");
                if (d.ContentView != null)
                {
                    Describe(d.ContentView, 1);
                }
            });
        }

        if (activity?.CurrentActionMode is ActionMode mode)
        {
            Console.WriteLine($"action mode: {mode.Title} [{string.Join(", ", mode.Menu.Items.Select(i => ActivityThread.ResourceName(i.ItemId)))}]");
        }

        var menu = activity?.OptionsMenu?.Items.Where(i => i.IsVisible).Select(i => $"{ActivityThread.ResourceName(i.ItemId)} \"{i.Title}\"").ToList();
        if (menu?.Count > 0)
        {
            Console.WriteLine("menu: " + string.Join(", ", menu));
        }

        foreach (var dialog in UserDialogs.Open.ToList())
        {
            var buttons = dialog.Kind == "confirm" ? $" [{dialog.OkText} | {dialog.CancelText}]" : dialog.Kind == "alert" ? $" [{dialog.OkText}]" : string.Empty;
            Console.WriteLine($"dialog ({dialog.Kind}): {dialog.Title}{(dialog.Title != null ? ": " : string.Empty)}{dialog.Message}{buttons}");
        }

        lock (UserDialogs.Toasts)
        {
            UserDialogs.Toasts.ForEach(t => Console.WriteLine("toast: " + t));
            UserDialogs.Toasts.Clear();
        }

        lock (ActivityThread.ExternalIntents)
        {
            ActivityThread.ExternalIntents.ForEach(i => Console.WriteLine($"to another app: {i.Action} {i.Data} {i.MimeType}"));
            ActivityThread.ExternalIntents.Clear();
        }

        lock (ActivityThread.Errors)
        {
            ActivityThread.Errors.ForEach(e => Console.WriteLine("error: " + e));
            ActivityThread.Errors.Clear();
        }

        Console.WriteLine(">");
    }

    private static void Describe(View view, int depth)
    {
        if (view.Visibility == ViewStates.Gone || view is Android.Support.V7.View.Menu.ActionMenuItemView)
        {
            return;
        }

        var id = view.Id == -1 ? null : ActivityThread.ResourceName(view.Id);
        id ??= _inputs.Contains(view) ? "@" + _inputs.IndexOf(view) : null;
        var state = view switch
        {
            CompoundButton button => $" [{(button.Checked ? "x" : " ")}] \"{button.Text}\"",
            EditText edit => $" \"{(edit.InputType.HasFlag(InputTypes.TextVariationPassword) ? new string('*', edit.Text.Length) : edit.Text)}\"" + (edit.Hint != null ? $" hint \"{edit.Hint}\"" : string.Empty),
            TextView text => $" \"{text.Text}\"",
            ImageView image when !string.IsNullOrEmpty(image.Source) => $" image {image.Source}",
            Xamarin.Controls.SignaturePadView pad => $" signature of {pad.Points.Length} points",
            Spinner spinner => $" selected [{spinner.SelectedItemPosition}]",
            Android.Webkit.WebView web when web.Url != null => $" url {web.Url}",
            Mapsui.UI.Android.MapControl map => " markers: " + string.Join(", ", map.Markers.Select(m => $"\"{m["Label"]}\"")),
            ZXing.Mobile.CameraPreviewView camera => $" camera{(camera.IsScanning ? " scanning" : string.Empty)}{(camera.IsTorchOn ? " torch on" : string.Empty)}",
            _ => string.Empty
        };
        var shown = id != null || state.Length > 0 || view is AdapterView || view is RecyclerView;
        if (shown)
        {
            Console.WriteLine($"{new string(' ', depth * 2)}{view.GetType().Name}{(id != null ? " " + id : string.Empty)}{state}{(view.Enabled ? string.Empty : " (disabled)")}");
        }

        if (view is ViewGroup group)
        {
            for (var i = 0; i < group.ChildCount; i++)
            {
                if (view is AdapterView || view is RecyclerView)
                {
                    Console.WriteLine($"{new string(' ', (depth + 1) * 2)}[{i}]");
                }

                Describe(group.GetChildAt(i), shown ? depth + 1 : depth);
            }
        }
    }
}
