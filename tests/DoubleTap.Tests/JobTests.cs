using System;
using System.Globalization;
using System.Threading;
using System.Windows;
using Microsoft.Phone.Shell;
using Telerik.Windows.Controls;
using Xunit;

namespace DoubleTap.Tests
{
    public class JobTests
    {
        [Fact]
        public void StartShowsMainPageInTheDarkWithTheFlipTileAndUsage()
        {
            using var app = new Started();
            // RootFrame must be the very object set as RootVisual, and the navigation at start
            // must have put a MainPage in it.
            var frame = ((App)Application.Current).RootFrame;
            Assert.IsType<RadPhoneApplicationFrame>(frame);
            Assert.Same(frame, Application.Current.RootVisual);
            Assert.IsType<MainPage>(frame.Content);
            Assert.Equal("Dark", ThemeManager.Theme);
            var service = PhoneApplicationService.Current;
            Assert.Equal(IdleDetectionMode.Disabled, service.UserIdleDetectionMode);
            Assert.Equal(IdleDetectionMode.Disabled, service.ApplicationIdleDetectionMode);
            // The run number is left out because ApplicationUsageHelper's counter is static, so it
            // keeps counting across the tests in one process.
            Assert.Contains("usage: version 1.0, run", app.Output.ToString());
            Assert.Contains("tile \"Nokia Lockscreen\": /Assets/FlipCycleTileSmall.png /Assets/FlipCycleTileMedium.png /Assets/FlipCycleTileLarge.png", app.Output.ToString());
        }

        [Fact]
        public void ClockShowsTheShortTimeWithoutAmOrPm()
        {
            // The phone's en-US short time: .NET's own puts a narrow no-break space before AM/PM.
            var culture = (CultureInfo)new CultureInfo("en-US").Clone();
            culture.DateTimeFormat.ShortTimePattern = "h:mm tt";
            CultureInfo.DefaultThreadCurrentCulture = culture;
            var before = DateTime.Now.ToString("h:mm");
            using var app = new Started();
            // The minute is read both before and after the start, so a start that crosses a minute
            // still passes; started at 9:59:59.9, the label may show 9:59 or 10:00.
            Assert.Contains(app.Shown.Split(" at ")[0], new[] { before, DateTime.Now.ToString("h:mm") });
            CultureInfo.DefaultThreadCurrentCulture = null;
        }

        [Fact]
        public void AtSecondZeroTheLabelShowsTheMinuteAndMoves()
        {
            using var app = new Started();
            Started.Until(() => !app.Shown.Contains("(0, 0)"), 61);
            Assert.StartsWith(DateTime.Now.ToShortTimeString() + " at (20, ", app.Shown);
            // For a screen of "9:41 at (20, 345) opacity 1.00", the text after the first ", " up
            // to ")" is the top, 345, which must lie within 0 to 679.
            Assert.InRange(int.Parse(app.Shown.Split(", ")[1].Split(')')[0]), 0, 800 - 120 - 1);
        }

        [Fact]
        public void LockPausesTheClockAndUnlockRefreshesIt()
        {
            using var app = new Started();
            Started.Until(() => !app.Shown.Contains("(0, 0)"), 61);
            var locked = app.Shown;
            app.Phone.Cover(true);
            // More than a minute passes, so a new minute's change would have come while the screen
            // was locked.
            Thread.Sleep(61500);
            Assert.Equal(locked, app.Shown);
            app.Phone.Cover(false);
            Started.Until(() => app.Shown.StartsWith(DateTime.Now.ToShortTimeString()));
        }

        [Fact]
        public void ResumeRecordsTheActivationAndShowsTheClock()
        {
            using var app = new Started(resume: true);
            Assert.Contains("usage: activation", app.Output.ToString());
            Assert.Contains(" at ", app.Shown);
        }

        [Fact]
        public void TapDimsThenBrightensForFiveSeconds()
        {
            using var app = new Started();
            app.Phone.Tap(false);
            // The first tap dims from full opacity to 0.40 and the second brings it back to 1.00;
            // with no further tap, it dims again after more than 4.5 seconds but within 6.
            Started.Until(() => app.Shown.EndsWith("opacity 0.40"));
            app.Phone.Tap(false);
            Started.Until(() => app.Shown.EndsWith("opacity 1.00"));
            var bright = DateTime.Now;
            Started.Until(() => app.Shown.EndsWith("opacity 0.40"), 6);
            Assert.True(DateTime.Now - bright > TimeSpan.FromSeconds(4.5));
        }

        [Fact]
        public void DoubleTapEndsTheAppWithNoReport()
        {
            using var app = new Started();
            app.Phone.Tap(true);
            Assert.True(app.Ui.Join(5000));
            Assert.IsType<KillException>(app.Ended);
            Assert.DoesNotContain("report", app.Output.ToString());
        }

        [Fact]
        public void AnyOtherExceptionIsReportedAndTheAppGoesOn()
        {
            using var app = new Started();
            // The throwing callback runs on the UI thread and goes through Application.Handle to
            // RadDiagnostics, which prints it and marks it handled, so Run keeps looping until
            // Close and then returns null.
            app.Phone.Post(_ => throw new InvalidOperationException("lost"), null);
            Started.Until(() => app.Output.ToString().Contains("report to feedback@mail.example: InvalidOperationException: lost"));
            app.Phone.Close();
            Assert.True(app.Ui.Join(5000));
            Assert.Null(app.Ended);
        }
    }
}
