// Stands in for Caliburn.Micro.BootstrapperBase (Caliburn.Micro 4, not served here): hooks the WPF application's
// start and exit, lets the program configure its container and feeds IoC from it, and shows the root view model.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows;

namespace Caliburn.Micro
{
    public abstract class BootstrapperBase
    {
        private bool _isInitialized;

        public void Initialize()
        {
            if (_isInitialized)
                return;
            _isInitialized = true;

            var application = Application.Current;
            var dispatcher  = application.Dispatcher;
            Execute.UIThreadMarshaller = action => dispatcher.CheckAccess() ? action() : dispatcher.InvokeAsync(action).Task.Unwrap();

            application.Startup += OnStartup;
            application.Exit    += OnExit;

            Configure();
            IoC.GetInstance     = GetInstance;
            IoC.GetAllInstances = GetAllInstances;
            IoC.BuildUp         = BuildUp;
        }

        protected virtual void Configure()
        {
        }

        protected virtual object GetInstance(Type service, string key)
        {
            return Activator.CreateInstance(service);
        }

        protected virtual IEnumerable<object> GetAllInstances(Type service)
        {
            return new[] { Activator.CreateInstance(service) };
        }

        protected virtual void BuildUp(object instance)
        {
        }

        protected virtual void OnStartup(object sender, StartupEventArgs e)
        {
        }

        protected virtual void OnExit(object sender, EventArgs e)
        {
        }

        /// <summary>Shows the view model's view as the main window, with the given window properties (Left, Width, …).</summary>
        protected Task DisplayRootViewForAsync<TViewModel>(IDictionary<string, object> settings = null)
        {
            return IoC.Get<IWindowManager>().ShowWindowAsync(IoC.GetInstance(typeof(TViewModel), null), null, settings);
        }
    }
}
