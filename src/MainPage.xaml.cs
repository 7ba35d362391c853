/*
 * Runs the full-screen clock page. Each minute change the clock label jumps to a random height,
 * and a tap brightens it for five seconds before it fades back to dim. The clock pauses while the
 * frame is obscured. A double tap throws KillException, which the App's diagnostics handler
 * cancels and rethrows.
 */
using System;
using System.Windows;
using System.Windows.Media.Animation;
using System.Windows.Threading;
using Telerik.Windows.Controls;
using DoubleTap.Controls;
using Microsoft.Phone.Controls;

namespace DoubleTap
{
    public partial class MainPage : PhoneApplicationPage
    {
        DispatcherTimer updateFore;
        System.Random rand;
        // Constructor
        public MainPage()
        {
            InitializeComponent();
            rand = new Random();
            TimeText.TimeChanged += new EventHandler((o, e) =>
                {
                    // The top margin is picked from 0 up to 800 minus the label height, so the
                    // label stays within an 800-pixel-tall area; for example, a height of 200
                    // gives a top of 0 to 599.
                    TimeText.Margin = new Thickness(20, rand.Next(Convert.ToInt32(800 - TimeText.ActualHeight)), 0, 0);
                });
            // Acts as a one-shot delay: it is started on each brightening tap and stops itself
            // after dimming once.
            updateFore = new DispatcherTimer();
            updateFore.Interval = TimeSpan.FromSeconds(5);
            updateFore.Tick += new EventHandler(updateFore_Tick);

            // attach to the Obscured and Unobscured events responsible for pausing/resuming the clock
            PhoneApplicationFrame rootFrame = ((App)Application.Current).RootFrame;
            if (rootFrame != null)
            {
                rootFrame.Obscured += new EventHandler<ObscuredEventArgs>(rootFrame_Obscured);
                rootFrame.Unobscured += new EventHandler(rootFrame_Unobscured);
            }
        }

        void rootFrame_Obscured(object sender, ObscuredEventArgs e)
        {
            TimeText.Stop();
        }

        void rootFrame_Unobscured(object sender, EventArgs e)
        {
            // Refreshes the text at once and restarts the wait for the next whole minute, which
            // starts the minute timer that Stop halted.
            TimeText.Update();
        }

        void updateFore_Tick(object sender, EventArgs e)
        {
            RadFadeAnimation anim = new RadFadeAnimation()
            {
                Duration = TimeSpan.FromMilliseconds(200),
                StartOpacity = 1,
                EndOpacity = 0.4,
                Easing = new CubicEase() { EasingMode = EasingMode.EaseOut },
            };
            RadAnimationManager.Play(TimeText, anim);
            // Stopping here makes the dim happen only once per start, and also cancels any pending
            // dim when called from OnTap.
            updateFore.Stop();
        }

        private void OnDoubleTap(object sender, System.Windows.Input.GestureEventArgs e)
        {
            // Thrown from the gesture handler, so it reaches the diagnostics handler in App.
            throw new KillException();
        }

        private void OnTap(object sender, System.Windows.Input.GestureEventArgs e)
        {
            // Opacity is 1 or 0.4 after the animations; 0.4 rounds to 0, so a dim label takes the
            // brighten branch and a bright one dims now.
            if (Math.Round(TimeText.Opacity) == 0)
            {
                RadFadeAnimation anim = new RadFadeAnimation()
                {
                    Duration = TimeSpan.FromMilliseconds(200),
                    StartOpacity = 0.4,
                    EndOpacity = 1,
                    Easing = new CubicEase() { EasingMode = EasingMode.EaseOut },
                };
                RadAnimationManager.Play(TimeText, anim);
                updateFore.Start();
            }
            else
            {
                updateFore_Tick(null, null);
            }
        }

    }

    public class KillException : Exception
    {
        public KillException() : base() { }
    }
}
