// Stand-in for Telerik RadControls for Windows Phone: the members DoubleTap calls, working on the
// stand-in phone; reports and usage go to the console.
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using System.Windows.Threading;
using Microsoft.Phone.Controls;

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
        public static ThemeManagerOverrideOptions OverrideOptions { get; set; }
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
        public Exception Exception { get; internal set; }
        public bool Cancel { get; set; }
    }

    public class RadDiagnostics
    {
        public string EmailTo { get; set; }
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
        public TimeSpan Duration { get; set; }
        public double StartOpacity { get; set; }
        public double EndOpacity { get; set; }
        public CubicEase Easing { get; set; }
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
