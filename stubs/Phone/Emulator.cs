// The start: stands in for the phone and its emulator. It loads the app's assembly, starts App as
// the phone does, reads the views' XAML and runs the app on one UI thread, then takes one action a
// line and prints the screen after each.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Text;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Xml.Linq;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Shell;

namespace PhoneEmulator
{
    /// <summary>
    /// Runs the app's assembly on the calling thread in place of the phone. The constructor creates
    /// the Application subclass, raises Launching and navigates the frame to the manifest's
    /// DefaultTask page. Do turns one text action into an event, a selection or a property change,
    /// and Screen prints the top page's named elements and then empties the static Shown list.
    /// Every step goes through Run, which installs this object as the synchronization context. Run
    /// then executes queued callbacks until the queue is empty and no counted operation is open, so
    /// a search's web replies land before the screen is read.
    /// </summary>
    public class Emulator : SynchronizationContext
    {
        // What the phone showed since the last action: message boxes, the browser, songs.
        internal static readonly List<string> Shown = new List<string>();

        private readonly Queue<(SendOrPostCallback, object)> queue = new Queue<(SendOrPostCallback, object)>();
        private int requests;
        private PhoneApplicationFrame frame;
        private string ending;

        public Emulator(Assembly app)
        {
            Shown.Clear();
            Control.Focused = null;
            Run(() =>
            {
                Activator.CreateInstance(app.GetTypes().First(t => t.IsSubclassOf(typeof(Application))));
                Events.Raise(PhoneApplicationService.Current, "Launching", new LaunchingEventArgs());
                frame = PhoneApplicationFrame.Root;
                XElement task = Xaml.Read(app, "WMAppManifest.xml").Descendants().First(e => e.Name.LocalName == "DefaultTask");
                frame.Navigate(new Uri("/" + task.Attribute("NavigationPage").Value, UriKind.Relative));
            });
        }

        public bool Ended
        {
            get { return ending != null; }
        }

        public static void Main(string[] args)
        {
            Emulator phone = new Emulator(Assembly.LoadFrom(args[0]));
            Console.Write(phone.Screen());
            string line;
            while (!phone.Ended && (line = Console.ReadLine()) != null)
            {
                Console.WriteLine("> " + line);
                Console.Write(phone.Do(line));
            }
        }

        // tap NAME [ROW], type TEXT, key KEY, hold NAME, hover NAME, slide NAME VALUE, back
        public string Do(string line)
        {
            string[] words = line.Split(' ', 2);
            string[] args = words.Length > 1 ? words[1].Split(' ') : new string[] { "" };
            PhoneApplicationPage page = frame.Pages.Peek();
            object target = page.FindName(args[0]);
            if (target == null && (words[0] == "tap" || words[0] == "hold" || words[0] == "hover" || words[0] == "slide"))
                return "no element named " + args[0] + Environment.NewLine;
            Run(() =>
            {
                switch (words[0])
                {
                    case "tap":
                        (target as Control)?.Focus();
                        if (target is Button)
                            Events.Raise(target, "Click", new RoutedEventArgs());
                        else if (target is ListBox list)
                            list.SelectedItem = list.Items[int.Parse(args[1])];
                        else
                            Events.Raise(target, "MouseLeftButtonUp", new MouseButtonEventArgs());
                        break;
                    case "type":
                        ((TextBox)Control.Focused).Text = words[1];
                        break;
                    case "key":
                        Events.Raise(Control.Focused, "KeyDown", new KeyEventArgs { Key = Enum.Parse<Key>(args[0]) });
                        break;
                    case "hold":
                        Events.Raise(target, "Hold", new GestureEventArgs());
                        break;
                    case "hover":
                        Events.Raise(target, "MouseEnter", new MouseEventArgs());
                        break;
                    case "slide":
                        ((Slider)target).Value = double.Parse(args[1], CultureInfo.InvariantCulture);
                        break;
                    case "back":
                        if (frame.Pages.Count > 1)
                            frame.GoBack();
                        else
                        {
                            Events.Raise(PhoneApplicationService.Current, "Closing", new ClosingEventArgs());
                            ending = "the app closed";
                        }
                        break;
                    default:
                        Shown.Add("unknown action: " + line);
                        break;
                }
            });
            return Screen();
        }

        // The current page's named elements in XAML order, then what was shown since the last action.
        public string Screen()
        {
            StringBuilder screen = new StringBuilder();
            if (frame != null && frame.Pages.Count > 0)
            {
                PhoneApplicationPage page = frame.Pages.Peek();
                screen.AppendLine("[" + page.GetType().Name + "]");
                foreach (FrameworkElement e in page.Named)
                {
                    switch (e)
                    {
                        case TextBox box:
                            screen.AppendLine(e.Name + ": " + box.Text);
                            break;
                        case TextBlock block:
                            string height = double.IsNaN(e.Height) ? "" : FormattableString.Invariant($" (height {e.Height})");
                            screen.AppendLine(e.Name + height + ": " + Text(block));
                            break;
                        case Button button:
                            screen.AppendLine(e.Name + ": [" + button.Content + "]");
                            break;
                        case Slider slider:
                            screen.AppendLine(e.Name + ": " + slider.Value.ToString(CultureInfo.InvariantCulture));
                            break;
                        case ListBox list:
                            Uri picture = ((list.Background as System.Windows.Media.ImageBrush)?.ImageSource as System.Windows.Media.Imaging.BitmapImage)?.UriSource;
                            screen.AppendLine(e.Name + (picture == null ? "" : " (background " + picture + ")") + ":");
                            for (int i = 0; i < list.Items.Count; i++)
                                screen.AppendLine("  " + i + ". " + (list.Items[i] is TextBlock block ? Text(block) : list.Items[i]));
                            break;
                    }
                }
            }
            foreach (string shown in Shown)
                screen.AppendLine(shown);
            Shown.Clear();
            if (Ended)
                screen.AppendLine(ending);
            return screen.ToString();
        }

        private static string Text(TextBlock block)
        {
            return block.Text.Replace("\r\n", Environment.NewLine + "    ");
        }

        // Runs an action on the UI thread, then what it posted, until the web requests have answered.
        // An exception there goes to Application.UnhandledException and, if not handled, ends the app.
        private void Run(Action action)
        {
            SetSynchronizationContext(this);
            Post(_ => action(), null);
            while (!Ended)
            {
                (SendOrPostCallback callback, object state) item;
                lock (queue)
                {
                    while (queue.Count == 0)
                    {
                        if (requests == 0)
                            return;
                        Monitor.Wait(queue);
                    }
                    item = queue.Dequeue();
                }
                try
                {
                    item.callback(item.state);
                }
                catch (Exception ex)
                {
                    if (ex is TargetInvocationException)
                        ex = ex.InnerException;
                    ApplicationUnhandledExceptionEventArgs args = new ApplicationUnhandledExceptionEventArgs();
                    if (Application.Current != null)
                        Events.Raise(Application.Current, "UnhandledException", args);
                    if (!args.Handled)
                        ending = "the app ended: " + ex.GetType().Name + ": " + ex.Message;
                }
            }
        }

        /// <summary>
        /// Unlike the base SynchronizationContext, which hands the callback to the thread pool,
        /// this queues it and wakes Run, which calls it on the thread that drives the app.
        /// </summary>
        public override void Post(SendOrPostCallback d, object state)
        {
            lock (queue)
            {
                queue.Enqueue((d, state));
                Monitor.Pulse(queue);
            }
        }

        /// <summary>
        /// The base class does nothing here; this counts operations in flight so that Run keeps
        /// waiting while any is open, and OperationCompleted wakes Run to check again.
        /// </summary>
        public override void OperationStarted()
        {
            lock (queue)
                requests++;
        }

        public override void OperationCompleted()
        {
            lock (queue)
            {
                requests--;
                Monitor.Pulse(queue);
            }
        }
    }

    internal static class Events
    {
        // Raises an event of the target's by name, as the phone does from outside the class.
        internal static void Raise(object target, string name, EventArgs e)
        {
            for (Type type = target.GetType(); type != null; type = type.BaseType)
            {
                FieldInfo field = type.GetField(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.DeclaredOnly);
                if (field != null)
                {
                    try
                    {
                        (field.GetValue(target) as Delegate)?.DynamicInvoke(target, e);
                    }
                    catch (TargetInvocationException ex)
                    {
                        ExceptionDispatchInfo.Throw(ex.InnerException);
                    }
                    return;
                }
            }
        }
    }

    // Reads the views' XAML from the app's assembly, as the phone's runtime does.
    internal static class Xaml
    {
        private const string Presentation = "http://schemas.microsoft.com/winfx/2006/xaml/presentation";
        private static readonly XNamespace X = "http://schemas.microsoft.com/winfx/2006/xaml";

        // "/EnChDictory;component/MainPage.xaml" and "/MainPage.xaml" both name MainPage.xaml.
        internal static XElement Read(Assembly assembly, string path)
        {
            using (Stream stream = assembly.GetManifestResourceStream(path.Substring(path.LastIndexOf('/') + 1)))
                return stream == null ? null : XElement.Load(stream);
        }

        internal static Type PageType(string path)
        {
            Assembly app = Application.Current.GetType().Assembly;
            XElement root = Read(app, path);
            return root == null ? null : app.GetType((string)root.Attribute(X + "Class"));
        }

        internal static void Load(object component, Uri resourceLocator)
        {
            Fill(component, Read(component.GetType().Assembly, resourceLocator.OriginalString), component);
        }

        // Sets the element's attributes, hooks its events to the component's methods of those names,
        // keeps its name for FindName and adds its children.
        private static void Fill(object target, XElement element, object component)
        {
            foreach (XAttribute attribute in element.Attributes())
            {
                if (attribute.Name == X + "Name")
                {
                    ((FrameworkElement)target).Name = attribute.Value;
                    ((FrameworkElement)component).Named.Add((FrameworkElement)target);
                }
                else if (!attribute.IsNamespaceDeclaration && attribute.Name.Namespace == XNamespace.None)
                {
                    EventInfo ev = target.GetType().GetEvent(attribute.Name.LocalName);
                    PropertyInfo property = target.GetType().GetProperty(attribute.Name.LocalName);
                    if (ev != null)
                        ev.AddEventHandler(target, Delegate.CreateDelegate(ev.EventHandlerType, component, attribute.Value));
                    else if (property.PropertyType.IsEnum)
                        property.SetValue(target, Enum.Parse(property.PropertyType, attribute.Value));
                    else
                        property.SetValue(target, Convert.ChangeType(attribute.Value, property.PropertyType, CultureInfo.InvariantCulture));
                }
            }
            foreach (XElement child in element.Elements())
            {
                // <Application.ApplicationLifetimeObjects> fills that property of the parent.
                string[] name = child.Name.LocalName.Split('.');
                if (name.Length == 2)
                {
                    IList list = (IList)target.GetType().GetProperty(name[1]).GetValue(target);
                    foreach (XElement item in child.Elements())
                        list.Add(Create(item, component));
                }
                else if (target is StackPanel panel)
                    panel.Children.Add((UIElement)Create(child, component));
                else
                    target.GetType().GetProperty("Content").SetValue(target, Create(child, component));
            }
        }

        // The default namespace holds the controls; "clr-namespace:NS;assembly=..." names NS.
        private static object Create(XElement element, object component)
        {
            string ns = element.Name.NamespaceName;
            string clr = ns == Presentation ? "System.Windows.Controls" : ns.Split(';')[0].Substring("clr-namespace:".Length);
            object created = Activator.CreateInstance(typeof(Xaml).Assembly.GetType(clr + "." + element.Name.LocalName));
            Fill(created, element, component);
            return created;
        }
    }
}
