using System;
using System.Windows.Threading;
using EventTrigger = Microsoft.Xaml.Behaviors.EventTrigger;

namespace ReaderStartV3.Caliburn
{
    /// <summary>
    /// Trigger of a cal:Message.Attach "[DelayedEvent X]": invokes its actions once the event has not been raised again
    /// for a short while (e.g. after the user stopped typing)
    /// </summary>
    public class DelayedEventTrigger : EventTrigger
    {
        private static readonly TimeSpan Delay = TimeSpan.FromMilliseconds(500);

        private DispatcherTimer _timer;
        private EventArgs _eventArgs;

        protected override void OnEvent(EventArgs eventArgs)
        {
            _eventArgs = eventArgs;

            if (_timer == null)
            {
                _timer = new DispatcherTimer { Interval = Delay };
                _timer.Tick += OnTimerTick;
            }

            // restart the delay with every event
            _timer.Stop();
            _timer.Start();
        }

        protected override void OnDetaching()
        {
            _timer?.Stop();
            base.OnDetaching();
        }

        private void OnTimerTick(object sender, EventArgs e)
        {
            _timer.Stop();
            InvokeActions(_eventArgs);
        }
    }
}
