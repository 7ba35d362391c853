// Stand-in for the phone itself (the UI thread's loop and timers, the app's start and close, a user's
// gestures, the screen as a line of text), Microsoft.Phone, Mangopollo and Telerik RadControls (its
// reports and usage go to the console): the members DoubleTap calls.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using System.Windows.Navigation;
using System.Windows.Threading;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Shell;

namespace WindowsPhone
{
    public class Phone : SynchronizationContext
    {
        readonly BlockingCollection<Action> work = new BlockingCollection<Action>();
        internal readonly List<DispatcherTimer> Timers = new List<DispatcherTimer>();
        internal PhoneApplicationFrame Frame;
        Exception ended;
        bool closed;

        internal static new Phone Current => (Phone)SynchronizationContext.Current;
        public string Shown { get; private set; }
        public event Action<string> Changed;

        public override void Post(SendOrPostCallback d, object state) => work.Add(() => d(state));
        public void Tap(bool twice) => work.Add(() => ((UIElement)((ContentControl)Frame.Content).Content).Touch(twice));
        public void Cover(bool obscured) => work.Add(() => Frame.Cover(obscured));
        public void Close() => work.Add(() => { PhoneApplicationService.Current.Close(); closed = true; });

        // Runs the UI thread here until the app closes (null) or an exception ends it (that exception).
        public Exception Run(Func<Application> newApp, bool resume)
        {
            SetSynchronizationContext(this);
            work.Add(() =>
            {
                newApp();
                PhoneApplicationService.Current.Start(resume);
                Frame.Navigate(new Uri("/MainPage.xaml", UriKind.Relative));
            });
            while (!closed && ended == null)
            {
                var next = Timers.MinBy(t => t.Due);
                var wait = next == null ? -1 : (int)Math.Ceiling(Math.Max(0, (next.Due - DateTime.Now).TotalMilliseconds));
                if (work.TryTake(out var action, wait))
                    Invoke(action);
                else if (next.Due <= DateTime.Now)
                    Invoke(next.Fire);
            }
            return ended;
        }

        void Invoke(Action action)
        {
            try
            {
                action();
                var screen = Render(Application.Current.RootVisual, 0, 0, 1);
                if (screen == Shown)
                    return;
                Shown = screen;
                Changed?.Invoke(screen);
            }
            catch (Exception e)
            {
                try
                {
                    if (!Application.Current.Handle(e))
                        ended = e;
                }
                catch (Exception thrown)
                {
                    ended = thrown;
                }
            }
        }

        // The layout pass (templates applied once shown), then each text: where it stands, how opaque.
        static string Render(UIElement element, double left, double top, double opacity)
        {
            (element as Control)?.ApplyTemplate();
            if (element is FrameworkElement e)
            {
                left += e.Margin.Left;
                top += e.Margin.Top;
                opacity *= e.Opacity;
            }
            return element switch
            {
                TextBlock text => $"{text.Text} at ({left}, {top}) opacity {opacity:0.00}",
                Panel panel => string.Join(" ", panel.Children.Select(c => Render(c, left, top, opacity))),
                ContentControl content => Render(content.Content as UIElement, left, top, opacity),
                Control control => Render(control.TemplateRoot, left, top, opacity),
                _ => "",
            };
        }
    }
}

namespace Microsoft.Phone.Controls
{
    public enum SupportedPageOrientation { Portrait }
    public enum PageOrientation { Portrait }
    public class ObscuredEventArgs : EventArgs { }

    public class PhoneApplicationFrame : ContentControl
    {
        public PhoneApplicationFrame() { WindowsPhone.Phone.Current.Frame = this; }
        public event EventHandler<NavigationEventArgs> Navigated;
        /// <summary>
        /// Never raised in this stub, where a page that cannot be found or built throws out of
        /// Navigate instead; the phone's frame raises it when navigation fails.
        /// </summary>
        public event EventHandler<NavigationFailedEventArgs> NavigationFailed;
        public event EventHandler<ObscuredEventArgs> Obscured;
        public event EventHandler Unobscured;

        // Shows the page that the XAML file names as its x:Class.
        internal void Navigate(Uri source)
        {
            var app = Application.Current.GetType().Assembly;
            var page = WindowsPhone.Xaml.Read(app, source.OriginalString.TrimStart('/')).Attribute(WindowsPhone.Xaml.X + "Class");
            Content = Activator.CreateInstance(app.GetType(page.Value));
            Navigated?.Invoke(this, new NavigationEventArgs());
        }

        internal void Cover(bool obscured)
        {
            if (obscured)
                Obscured?.Invoke(this, new ObscuredEventArgs());
            else
                Unobscured?.Invoke(this, EventArgs.Empty);
        }
    }

    public class PhoneApplicationPage : ContentControl
    {
        public SupportedPageOrientation SupportedOrientations { get; set; }
        public PageOrientation Orientation { get; set; }
    }
}

namespace Microsoft.Phone.Shell
{
    public enum IdleDetectionMode { Enabled, Disabled }
    public class LaunchingEventArgs : EventArgs { }
    public class DeactivatedEventArgs : EventArgs { }
    public class ClosingEventArgs : EventArgs { }
    public class ActivatedEventArgs : EventArgs { public bool IsApplicationInstancePreserved; }

    public class PhoneApplicationService
    {
        public PhoneApplicationService() { Current = this; }
        public static PhoneApplicationService Current { get; private set; }
        /// <summary>
        /// These only store the mode here; on a phone, disabling the user mode keeps the screen
        /// from locking when idle, and disabling the application mode lets the app run under the
        /// lock screen.
        /// </summary>
        public IdleDetectionMode UserIdleDetectionMode, ApplicationIdleDetectionMode;
        public event EventHandler<LaunchingEventArgs> Launching;
        public event EventHandler<ActivatedEventArgs> Activated;
        public event EventHandler<DeactivatedEventArgs> Deactivated;
        public event EventHandler<ClosingEventArgs> Closing;

        // Resumed after tombstoning, the app is a new instance: nothing of the old one is preserved.
        internal void Start(bool resume)
        {
            if (resume)
                Activated?.Invoke(this, new ActivatedEventArgs());
            else
                Launching?.Invoke(this, new LaunchingEventArgs());
        }

        internal void Close() => Closing?.Invoke(this, new ClosingEventArgs());
    }

    public static class SystemTray
    {
        /// <summary>
        /// Does nothing in this stub, unlike the phone's, which shows or hides the system tray for
        /// the page.
        /// </summary>
        public static void SetIsVisible(UIElement element, bool isVisible) { }
    }

    public class FlipTileData
    {
        public string Title;
        public Uri SmallBackgroundImage, BackgroundImage, WideBackgroundImage;
    }

    public class ShellTile
    {
        /// <summary>
        /// Always exactly one tile in this stub; on the phone the list holds the app's tiles, the
        /// first being its application tile.
        /// </summary>
        public static IEnumerable<ShellTile> ActiveTiles { get; } = new[] { new ShellTile() };

        /// <summary>
        /// Prints the data instead of changing any tile.
        /// </summary>
        public void Update(FlipTileData data) => Console.WriteLine(
            $"tile \"{data.Title}\": {data.SmallBackgroundImage} {data.BackgroundImage} {data.WideBackgroundImage}");
    }
}

namespace Mangopollo
{
    public static class Utils
    {
        // The stand-in phone runs Windows Phone 8.0; live tiles came with 7.10.8858.
        public static bool CanUseLiveTiles => new Version(8, 0) >= new Version(7, 10, 8858);
    }
}

namespace Telerik.Windows.Controls.Primitives
{
    public class RadControl : Control
    {
        protected T GetTemplatePart<T>(string name, bool throwIfMissing) where T : class =>
            FindName(name) as T ?? (throwIfMissing ? throw new KeyNotFoundException(name) : null);
    }
}

namespace Telerik.Windows.Controls
{
    public class RadPhoneApplicationFrame : PhoneApplicationFrame { }
    public enum ThemeManagerOverrideOptions { None }

    public static class ThemeManager
    {
        public static ThemeManagerOverrideOptions OverrideOptions;
        public static string Theme { get; private set; }
        public static void ToDarkTheme() => Theme = "Dark";
    }

    public static class ApplicationUsageHelper
    {
        static int runs, activations;
        public static void Init(string version) => Console.WriteLine($"usage: version {version}, run {++runs}");
        public static void OnApplicationActivated() => Console.WriteLine($"usage: activation {++activations}");
    }

    public class ExceptionOccurredEventArgs : EventArgs
    {
        public Exception Exception;
        public bool Cancel;
    }

    public class RadDiagnostics
    {
        public string EmailTo;
        public event EventHandler<ExceptionOccurredEventArgs> ExceptionOccurred;

        // Reports an unhandled exception to EmailTo, unless a handler cancels, and lets the app go on.
        public void Init() => Application.Current.UnhandledException += (sender, e) =>
        {
            var args = new ExceptionOccurredEventArgs { Exception = e.ExceptionObject };
            ExceptionOccurred?.Invoke(this, args);
            if (args.Cancel)
                return;
            Console.WriteLine($"report to {EmailTo}: {e.ExceptionObject.GetType().Name}: {e.ExceptionObject.Message}");
            e.Handled = true;
        };
    }

    public class RadFadeAnimation
    {
        public TimeSpan Duration;
        public double StartOpacity, EndOpacity;
        public CubicEase Easing;
    }

    public static class RadAnimationManager
    {
        // A frame each 50 ms on the UI thread; a new fade of the same element replaces the running one.
        public static void Play(UIElement target, RadFadeAnimation animation)
        {
            target.Fade?.Stop();
            var start = DateTime.Now;
            var timer = target.Fade = new DispatcherTimer { Interval = TimeSpan.FromMilliseconds(50) };
            timer.Tick += (sender, e) =>
            {
                var time = Math.Min(1, (DateTime.Now - start) / animation.Duration);
                target.Opacity = animation.StartOpacity + (animation.EndOpacity - animation.StartOpacity) * animation.Easing.Ease(time);
                if (time == 1)
                    timer.Stop();
            };
            timer.Start();
        }
    }
}
