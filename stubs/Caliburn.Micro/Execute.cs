// Stands in for Caliburn.Micro.Execute (Caliburn.Micro 4, not served here): runs code on the UI thread.
// Without a WPF application (no dispatcher set by BootstrapperBase.Initialize) the code runs inline.
// No WPF type in its fields or signatures, so classes built on it load without WPF.
using System;
using System.Threading.Tasks;

namespace Caliburn.Micro
{
    public static class Execute
    {
        /// <summary>Runs a function on the UI thread (inline when already on it); set by BootstrapperBase.Initialize.</summary>
        internal static Func<Func<Task>, Task> UIThreadMarshaller;

        public static void OnUIThread(Action action)
        {
            if (UIThreadMarshaller == null)
            {
                action();
                return;
            }

            UIThreadMarshaller(() =>
            {
                action();
                return Task.CompletedTask;
            }).GetAwaiter().GetResult();
        }

        public static Task OnUIThreadAsync(Func<Task> action)
        {
            return UIThreadMarshaller == null ? action() : UIThreadMarshaller(action);
        }
    }
}
