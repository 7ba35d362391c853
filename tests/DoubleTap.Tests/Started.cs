/*
 * Gives each test its own app, with Console output captured in Output and a polling wait, Until.
 * Tests run one at a time because Console, Application.Current and the stubs' static state are
 * shared.
 */
using System;
using System.IO;
using System.Threading;
using WindowsPhone;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace DoubleTap.Tests
{
    // The app on a UI thread of its own, started as the launcher starts it, with the console caught.
    sealed class Started : IDisposable
    {
        public readonly Phone Phone = new Phone();
        public readonly StringWriter Output = new StringWriter();
        public readonly Thread Ui;
        public Exception Ended;
        public string Shown => Phone.Shown;

        public Started(bool resume = false)
        {
            Console.SetOut(Output);
            Ui = new Thread(() => Ended = Phone.Run(() => new App(), resume)) { IsBackground = true };
            Ui.Start();
            // Shown becomes non-null with the first screen change, which comes from the launch
            // showing MainPage.
            Until(() => Phone.Shown != null);
        }

        public static void Until(Func<bool> done, double seconds = 5)
        {
            for (var end = DateTime.Now.AddSeconds(seconds); !done(); Thread.Sleep(20))
                Assert.True(DateTime.Now < end, "timed out");
        }

        public void Dispose()
        {
            Phone.Close();
            Ui.Join(5000);
        }
    }
}
