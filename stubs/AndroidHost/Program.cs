// Stand-in for the phone running the app: loads the app assembly, creates its [Application],
// starts its MainLauncher activity, runs the UI thread and reads typed commands on stdin:
//   screen [all] | tap <id|text|list[n]> | longtap <id|text|list[n]> | type <id> <text> | done <id>
//   dialog <button|index> | menu [item] | back | swipe <pager> left|right | notification <n>
//   network off|on | wait <ms> | quit
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.Loader;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using Android.App;
using Android.Content;
using Android.Runtime;
using Android.Support.V4.App;
using Android.Support.V4.View;
using Android.Support.V7.Widget;
using Android.Views;
using Android.Views.InputMethods;
using Android.Widget;
using AndroidStandIn;

namespace AndroidHost
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            var appPath = Path.GetFullPath(args.FirstOrDefault() ?? Environment.GetEnvironmentVariable("BRIROLIN_APP") ?? DefaultAppPath());
            if (!File.Exists(appPath))
            {
                Console.Error.WriteLine("App assembly not found: " + appPath + " (build 001_Brirolin/src/Droid first, or pass its path)");
                return 2;
            }
            var dataDir = Environment.GetEnvironmentVariable("BRIROLIN_DATA")
                ?? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "brirolin");
            // The app's private files folder: on Android, Xamarin maps SpecialFolder.Personal there.
            var home = Path.Combine(dataDir, "files");
            Directory.CreateDirectory(Path.Combine(home, "Documents"));
            Environment.SetEnvironmentVariable("HOME", home);
            var resolver = new AssemblyDependencyResolver(appPath);
            AssemblyLoadContext.Default.Resolving += (context, name) =>
            {
                var path = resolver.ResolveAssemblyToPath(name);
                return path == null ? null : context.LoadFromAssemblyPath(path);
            };
            AssemblyLoadContext.Default.ResolvingUnmanagedDll += (assembly, name) =>
            {
                var path = resolver.ResolveUnmanagedDllToPath(name);
                return path == null ? IntPtr.Zero : System.Runtime.InteropServices.NativeLibrary.Load(path);
            };
            var app = AssemblyLoadContext.Default.LoadFromAssemblyPath(appPath);
            Platform.Init(app, dataDir);
            Platform.StartUiThread();
            try
            {
                Platform.Invoke(() => Start(app));
            }
            catch (TargetInvocationException ex)
            {
                Platform.Print("EXCEPTION at start-up: " + ex.InnerException);
            }
            Platform.Drain();

            string line;
            while ((line = Console.ReadLine()) != null)
            {
                line = line.Trim();
                if (line.Length == 0 || line.StartsWith("#"))
                {
                    continue;
                }
                Platform.Print("> " + line);
                var space = line.IndexOf(' ');
                var command = space < 0 ? line : line.Substring(0, space);
                var rest = space < 0 ? "" : line.Substring(space + 1).Trim();
                if (command == "quit" || command == "exit")
                {
                    break;
                }
                if (command == "wait")
                {
                    Thread.Sleep(int.TryParse(rest, out var ms) ? ms : 1000);
                    Platform.Drain();
                    continue;
                }
                try
                {
                    Platform.Invoke(() => Run(command, rest));
                    Platform.Drain();
                }
                catch (TargetInvocationException ex)
                {
                    Platform.Print("EXCEPTION: " + ex.InnerException);
                }
            }
            return 0;
        }

        static string DefaultAppPath()
        {
            var dir = new DirectoryInfo(AppContext.BaseDirectory);
            while (dir != null && !File.Exists(Path.Combine(dir.FullName, "Brirolin.sln")))
            {
                dir = dir.Parent;
            }
            var bin = Path.Combine(dir?.FullName ?? ".", "001_Brirolin", "src", "Droid", "bin");
            return new[] { "Debug", "Release" }.Select(c => Path.Combine(bin, c, "net10.0", "Brirolin.Droid.dll")).FirstOrDefault(File.Exists)
                ?? Path.Combine(bin, "Debug", "net10.0", "Brirolin.Droid.dll");
        }

        /// <summary>Creates the [Application] class, calls OnCreate and starts the MainLauncher activity.</summary>
        static void Start(Assembly app)
        {
            var types = app.GetTypes();
            var appType = types.FirstOrDefault(t => t.GetCustomAttribute<ApplicationAttribute>() != null) ?? typeof(Application);
            // On a device the Android runtime creates the Application along with its Java peer;
            // here the handle constructor is given a zero handle, or the parameterless constructor
            // is used when the type has no handle constructor.
            var ctor = appType.GetConstructor(new[] { typeof(IntPtr), typeof(JniHandleOwnership) });
            var application = ctor != null
                ? (Application)ctor.Invoke(new object[] { IntPtr.Zero, JniHandleOwnership.DoNotTransfer })
                : (Application)Activator.CreateInstance(appType);
            Platform.App = application;
            application.OnCreate();
            AndroidX.Work.WorkManager.TakeUpStoredWork();
            var launcher = types.FirstOrDefault(t => t.GetCustomAttribute<ActivityAttribute>()?.MainLauncher == true);
            if (launcher == null)
            {
                Platform.Print("No [Activity(MainLauncher = true)] in " + app.GetName().Name);
                return;
            }
            // A device's launcher starts the MainLauncher activity with a main/launcher intent;
            // here the application starts it with a plain explicit intent right after OnCreate.
            application.StartActivity(new Intent(application, launcher));
        }

        static void Run(string command, string rest)
        {
            var activity = Platform.CurrentActivity;
            var dialog = Platform.Dialogs.LastOrDefault();
            var root = dialog?.ContentRoot ?? activity?.Window.DecorView;
            switch (command)
            {
                case "screen":
                    Screen(rest == "all");
                    break;
                case "tap":
                    Tap(Find(root, rest));
                    break;
                case "longtap":
                    LongTap(Find(root, rest));
                    break;
                case "type":
                    var space = rest.IndexOf(' ');
                    Type(Find(root, space < 0 ? rest : rest.Substring(0, space)), space < 0 ? "" : rest.Substring(space + 1));
                    break;
                case "done":
                    if (Find(root, rest) is TextView field)
                    {
                        field.OnEditorAction(ImeAction.Done);
                    }
                    break;
                case "dialog":
                    DialogButton(dialog, rest);
                    break;
                case "menu":
                    Menu(activity, rest);
                    break;
                case "back":
                    if (dialog != null)
                    {
                        dialog.Back();
                    }
                    else
                    {
                        activity?.OnBackPressed();
                    }
                    break;
                case "swipe":
                    // swipe <pager id> left|right: the next or the previous page, as a finger does.
                    var parts = rest.Split(' ');
                    if (Find(root, parts[0]) is ViewPager pager)
                    {
                        pager.CurrentItem += parts.Length > 1 && parts[1] == "right" ? -1 : 1;
                    }
                    break;
                case "notification":
                    if (int.TryParse(rest, out var id) && NotificationManager.Shown.TryGetValue(id, out var notification))
                    {
                        // A device removes a tapped notification only when it is auto-cancel; here
                        // every tapped notification leaves Shown before its ContentIntent is sent,
                        // and one without a ContentIntent is just removed.
                        NotificationManager.Shown.Remove(id);
                        notification.ContentIntent?.Send();
                    }
                    else
                    {
                        Platform.Print("no notification #" + rest);
                    }
                    break;
                case "network":
                    // The device loses or regains its network.
                    Platform.SetNetwork(rest != "off");
                    break;
                default:
                    Platform.Print("commands: screen [all] | tap <id|text|list[n]> | longtap <id|text|list[n]> | type <id> <text> | done <id> | dialog <button|index> | menu [item] | back | swipe <pager> left|right | notification <n> | network off|on | wait <ms> | quit");
                    break;
            }
        }

        static void Screen(bool all)
        {
            var sb = new StringBuilder();
            var activity = Platform.CurrentActivity;
            if (activity == null)
            {
                Platform.Print("(no activity)");
                return;
            }
            sb.AppendLine("ACTIVITY " + activity.GetType().Name + (activity.Title != null ? " \"" + activity.Title + "\"" : ""));
            if (activity is FragmentActivity fragmentActivity)
            {
                Fragments(sb, fragmentActivity.SupportFragmentManager, "  ");
            }
            Dump(sb, activity.Window.DecorView, "  ", all);
            foreach (var dialog in Platform.Dialogs)
            {
                sb.AppendLine("DIALOG " + dialog.GetType().Name + (dialog.TitleText != null ? " \"" + dialog.TitleText + "\"" : ""));
                Dump(sb, dialog.ContentRoot, "  ", all);
            }
            Platform.Print(sb.ToString().TrimEnd());
        }

        static void Fragments(StringBuilder sb, Android.Support.V4.App.FragmentManager manager, string indent)
        {
            foreach (var fragment in manager.Fragments)
            {
                sb.AppendLine(indent + "fragment " + fragment.GetType().Name + (fragment.Tag != null ? " tag=" + fragment.Tag : "")
                    + (fragment.Id != 0 ? " in #" + Name(fragment.Id) : ""));
                Fragments(sb, fragment.ChildFragmentManager, indent + "  ");
            }
        }

        static string Name(int id) => Platform.Res.NameOf(id) ?? id.ToString();

        /// <summary>One line per view that has an id, text or a handler; plain layouts are folded.</summary>
        static void Dump(StringBuilder sb, View view, string indent, bool all)
        {
            if (!all && view.Visibility != ViewStates.Visible)
            {
                return;
            }
            var line = Describe(view);
            if (line != null)
            {
                sb.AppendLine(indent + line);
                indent += "  ";
            }
            var children = Children(view);
            for (var i = 0; i < children.Count; i++)
            {
                if (view is AdapterView || view is RecyclerView)
                {
                    sb.AppendLine(indent + "[" + i + "]");
                    Dump(sb, children[i], indent + "  ", all);
                }
                else
                {
                    Dump(sb, children[i], indent, all);
                }
            }
        }

        static List<View> Children(View view)
        {
            if (view is ViewPager pager)
            {
                var page = pager.CurrentPageView;
                return page == null ? new List<View>() : new List<View> { page };
            }
            return view is ViewGroup group ? Enumerable.Range(0, group.ChildCount).Select(group.GetChildAt).ToList() : new List<View>();
        }

        static string Describe(View view)
        {
            var parts = new List<string>();
            if (view.Id != View.NoId && Platform.Res.NameOf(view.Id) != null)
            {
                parts.Add("#" + Name(view.Id));
            }
            switch (view)
            {
                case SearchView search:
                    parts.Add("query=\"" + search.Query + "\"" + (search.QueryHint != null ? " hint=\"" + search.QueryHint + "\"" : ""));
                    break;
                case TextView text:
                    if (text.Text.Length > 0)
                    {
                        parts.Add("\"" + text.Text.Replace("\n", "\\n") + "\"");
                    }
                    else if (text.Hint != null)
                    {
                        parts.Add("hint=\"" + text.Hint + "\"");
                    }
                    if (text is CompoundButton button)
                    {
                        parts.Add(button.Checked ? "[x]" : "[ ]");
                    }
                    break;
                case ImageView image when image.Source != null:
                    parts.Add("image=" + image.Source);
                    break;
                case ProgressBar progress:
                    parts.Add("progress=" + progress.Progress + "/" + progress.Max);
                    break;
                case NumberPicker picker:
                    parts.Add("value=" + (picker.DisplayedValues != null && picker.Value - picker.MinValue < picker.DisplayedValues.Length
                        ? picker.DisplayedValues[picker.Value - picker.MinValue] : picker.Value.ToString()));
                    break;
                case AdapterView list:
                    parts.Add(list.Count + " items");
                    break;
                case RecyclerView recycler:
                    parts.Add(recycler.ChildCount + " items");
                    break;
            }
            if (view.HasOnClickListeners)
            {
                parts.Add("(tap)");
            }
            if (parts.Count == 0)
            {
                return null;
            }
            if (!view.Enabled)
            {
                parts.Add("(disabled)");
            }
            if (view.Visibility != ViewStates.Visible)
            {
                parts.Add("(" + view.Visibility.ToString().ToLowerInvariant() + ")");
            }
            return view.GetType().Name + " " + string.Join(" ", parts);
        }

        /// <summary>Finds a shown view by id name, then by its text; "list[n]" is item n of a list.</summary>
        static View Find(View root, string target)
        {
            if (root == null)
            {
                Platform.Print("no screen");
                return null;
            }
            var match = Regex.Match(target, @"^(.+)\[(\d+)\]$");
            if (match.Success)
            {
                var list = Find(root, match.Groups[1].Value);
                var items = list == null ? new List<View>() : Children(list);
                var index = int.Parse(match.Groups[2].Value);
                if (index < items.Count)
                {
                    return items[index];
                }
                Platform.Print("no item " + index + " in " + match.Groups[1].Value);
                return null;
            }
            var shown = Shown(root).ToList();
            var found = shown.FirstOrDefault(v => v.Id != View.NoId && Platform.Res.NameOf(v.Id) == target)
                ?? shown.OfType<TextView>().FirstOrDefault(v => v.Text == target)
                ?? shown.OfType<TextView>().FirstOrDefault(v => v.Text.Equals(target, StringComparison.OrdinalIgnoreCase))
                ?? (View)shown.OfType<TextView>().FirstOrDefault(v => v.Text.IndexOf(target, StringComparison.OrdinalIgnoreCase) >= 0);
            if (found == null)
            {
                Platform.Print("not on screen: " + target);
            }
            return found;
        }

        static IEnumerable<View> Shown(View view)
        {
            if (view.Visibility != ViewStates.Visible)
            {
                yield break;
            }
            yield return view;
            foreach (var child in Children(view))
            {
                foreach (var shown in Shown(child))
                {
                    yield return shown;
                }
            }
        }

        /// <summary>A tap goes to the view or the nearest parent that handles it; list items raise ItemClick.</summary>
        static void Tap(View view)
        {
            // On a device a tap is a touch sequence sent from the window down to the view under
            // the finger; here no touch reaches the views except for lists, and PerformClick is
            // called directly on the first enabled view or parent that has a click listener or is
            // a CompoundButton.
            for (var current = view; current != null; current = current.ParentGroup)
            {
                if (!current.Enabled)
                {
                    Platform.Print("disabled: " + Describe(current));
                    return;
                }
                if (current.HasOnClickListeners || current is CompoundButton)
                {
                    current.PerformClick();
                    return;
                }
                if (current.ParentGroup is AdapterView list)
                {
                    // A finger first touches the list (down, up), then the item is clicked.
                    list.DispatchTouchEvent(new MotionEvent(MotionEventActions.Down, 0, 0));
                    list.DispatchTouchEvent(new MotionEvent(MotionEventActions.Up, 0, 0));
                    if (list.PerformItemClick(current, list.IndexOfChild(current)))
                    {
                        return;
                    }
                }
            }
            if (view != null && (view.ParentGroup is RecyclerView || view is ViewGroup))
            {
                var inner = Shown(view).FirstOrDefault(v => v.HasOnClickListeners && v.Enabled);
                if (inner != null)
                {
                    inner.PerformClick();
                    return;
                }
            }
            if (view != null)
            {
                Platform.Print("nothing handles a tap on " + Describe(view));
            }
        }

        /// <summary>A long press goes to the view or the nearest parent with a long-click handler.</summary>
        static void LongTap(View view)
        {
            for (var current = view; current != null; current = current.ParentGroup)
            {
                if (current.PerformLongClick())
                {
                    return;
                }
            }
            if (view != null)
            {
                Platform.Print("nothing handles a long press on " + Describe(view));
            }
        }

        static void Type(View view, string text)
        {
            switch (view)
            {
                case null:
                    return;
                case SearchView search:
                    search.Iconified = false;
                    search.SetQuery(text, true);
                    break;
                case TextView field:
                    field.RequestFocus();
                    // Typing on a device goes through the input method and changes the text piece
                    // by piece; here the whole text replaces the field's content in one
                    // assignment.
                    field.Text = text;
                    break;
                case NumberPicker picker:
                    picker.Value = int.Parse(text);
                    break;
                case DatePicker date:
                    date.Date = DateTime.Parse(text);
                    break;
                default:
                    Platform.Print("cannot type into " + view.GetType().Name);
                    break;
            }
        }

        static void DialogButton(Dialog dialog, string which)
        {
            if (dialog == null)
            {
                Platform.Print("no dialog");
                return;
            }
            var buttons = Shown(dialog.ContentRoot).Where(v => v is Button || v.HasOnClickListeners).ToList();
            var button = int.TryParse(which, out var index) ? buttons.ElementAtOrDefault(index)
                : buttons.FirstOrDefault(b => (b as TextView)?.Text.Equals(which, StringComparison.OrdinalIgnoreCase) == true
                    || (b.Id != View.NoId && Platform.Res.NameOf(b.Id) == which));
            if (button == null)
            {
                Platform.Print("no such button; buttons: " + string.Join(", ", buttons.Select((b, i) => i + "=" + ((b as TextView)?.Text ?? Name(b.Id)))));
                return;
            }
            Tap(button);
        }

        static void Menu(Activity activity, string which)
        {
            if (activity == null)
            {
                return;
            }
            // A device creates the options menu once and calls OnPrepareOptionsMenu before each
            // showing; here every menu command builds a fresh Menu and calls both methods.
            var menu = new Android.Views.Menu();
            activity.OnCreateOptionsMenu(menu);
            activity.OnPrepareOptionsMenu(menu);
            var items = menu.Items.Where(i => i.IsVisible).ToList();
            if (which.Length == 0)
            {
                Platform.Print("MENU " + string.Join(", ", items.Select(i => Name(i.ItemId) + (i.TitleFormatted != null ? " \"" + i.TitleFormatted + "\"" : ""))));
                return;
            }
            var item = items.FirstOrDefault(i => Platform.Res.NameOf(i.ItemId) == which || string.Equals(i.TitleFormatted, which, StringComparison.OrdinalIgnoreCase));
            if (item == null)
            {
                // On a device the action bar's home button reaches OnOptionsItemSelected without
                // being a menu item; here it is asked for as "home", and any other name that is
                // not a visible item but is an id resource is sent as a bare item that has only
                // its ItemId set.
                var id = which == "home" ? 16908332 : Platform.Res.IdOf("id", which);
                if (id == 0)
                {
                    Platform.Print("no menu item " + which);
                    return;
                }
                item = new Android.Views.MenuItem { ItemId = id };
            }
            activity.OnOptionsItemSelected(item);
        }
    }
}
