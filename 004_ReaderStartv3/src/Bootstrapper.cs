using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.ComponentModel.Composition.Hosting;
using System.Dynamic;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Input;
using System.Windows.Controls;

using Caliburn.Micro;

using MahApps.Metro;
using MahApps.Metro.Controls.Dialogs;
using ReaderStartV3.Caliburn;
using ReaderStartV3.Classes;
using ReaderStartV3.Globals;
using ReaderStartV3.Interfaces;
using ReaderStartV3.OEM;
using ReaderStartV3.ViewModels;

namespace ReaderStartV3
{
    internal class Bootstrapper : BootstrapperBase
    {
        private CompositionContainer _compositionContainer;

        public Bootstrapper()
        {
            // initialize Caliburn
            Initialize();

            // handle some special cases
            var applyAvailabilityEffect = ActionMessage.ApplyAvailabilityEffect;
            ActionMessage.ApplyAvailabilityEffect = context =>
            {
                if (context.Source is DataGridRow)
                {
                    return true;
                }
                // do not disable open root and user browser for no connection
                return applyAvailabilityEffect(context);
            };

            AppDomain.CurrentDomain.AssemblyLoad += (sender, args) =>
            {
                if (args.LoadedAssembly.FullName.StartsWith("ManagedInjector"))
                {
                    Application.Current.Shutdown(92);
                }
            };
        }

        protected override void Configure()
        {
            var coreCreateTrigger = Parser.CreateTrigger;
            Parser.CreateTrigger = (target, triggerText) =>
            {
                if (triggerText == null)
                {
                    return ConventionManager
                           .GetElementConvention(target.GetType())
                           .CreateTrigger();
                }

                var triggerDetail = triggerText
                                    .Replace("[", string.Empty)
                                    .Replace("]", string.Empty)
                                    .Split(default(char[]), StringSplitOptions.RemoveEmptyEntries);

                switch (triggerDetail[0])
                {
                    case "Key":
                        var key = (Key) Enum.Parse(typeof(Key), triggerDetail[1], true);
                        return new KeyTrigger {Key = key};
                    case "Gesture":
                        var gesture
                            = (MultiKeyGesture) new MultiKeyGestureConverter().ConvertFrom(triggerDetail[1]);
                        return new KeyTrigger
                        {
                            Modifiers = gesture.KeySequences[0].Modifiers,
                            Key       = gesture.KeySequences[0].Keys[0]
                        };
                    case "DelayedEvent":
                        return new DelayedEventTrigger {EventName = triggerDetail[1]};
                    default:
                        return coreCreateTrigger(target, triggerText);
                }
            };

            var currentAssembly = Assembly.GetExecutingAssembly();
            var catalog = new AggregateCatalog(new AssemblyCatalog(currentAssembly));
            _compositionContainer = new CompositionContainer(catalog);
            var compositionBatch = new CompositionBatch();

            IEventAggregator eventAggregator = new EventAggregator();
            var settings        = new OEMSettings(eventAggregator);
            var appSettings     = new ApplicationSettings(eventAggregator);

            compositionBatch.AddExportedValue<IEventAggregator>(eventAggregator);
            compositionBatch.AddExportedValue(settings);
            compositionBatch.AddExportedValue(appSettings);

            compositionBatch.AddExportedValue<IWindowManager>(new WindowManager());
            compositionBatch.AddExportedValue<IDialogCoordinator>(new DialogCoordinator());
            compositionBatch.AddExportedValue<IDialogManager>(new DialogManager(eventAggregator));
            compositionBatch.AddExportedValue<IGlobalReader>(new GlobalReader(eventAggregator));

            _compositionContainer.Compose(compositionBatch);
        }

        protected override object GetInstance(Type service, string key)
        {
            var contract = string.IsNullOrEmpty(key) ? AttributedModelServices.GetContractName(service) : key;
            var exports  = _compositionContainer.GetExportedValues<object>(contract).ToList();

            if (exports.Any())
            {
                return exports.First();
            }

            throw new Exception("Could not locate any instances of contract " + contract + ".");
        }

        protected override IEnumerable<object> GetAllInstances(Type service)
        {
            return _compositionContainer.GetExportedValues<object>(AttributedModelServices.GetContractName(service));
        }

        protected override void BuildUp(object instance)
        {
            _compositionContainer.SatisfyImportsOnce(instance);
        }

        protected override void OnStartup(object sender, StartupEventArgs e)
        {
            var appSettings = IoC.Get<ApplicationSettings>();

            // get command line options
            var cmdLine = Environment.GetCommandLineArgs();
            for (var i = 1; i < cmdLine.Length; i++)
            {
                string cmd = cmdLine[i];
                switch (cmd)
                {
                    // connect to specific IP
                    case "-i":
                        if (++i < cmdLine.Length)
                        {
                            appSettings.IPAddr = cmdLine[i];
                            break;
                        }
                        break;

                    // connect to specific hostname
                    case "-n":
                        if (++i < cmdLine.Length)
                        {
                            appSettings.Hostname = cmdLine[i];
                            break;
                        }
                        break;

                    default:
                        break;
                }
            }

            ThemeManager.AddAccent(ReaderStartV3.Classes.OEMClass.OEMCompany, 
                                   new Uri("pack://application:,,,/ReaderStart v3;component/OEM/AccentColor.xaml"));

            dynamic settings = new ExpandoObject();
            settings.Left        = appSettings.Left;
            settings.Top         = appSettings.Top;
            settings.Height      = appSettings.Height;
            settings.Width       = appSettings.Width;
            settings.WindowState = appSettings.WindowState;
            DisplayRootViewForAsync<WindowMainViewModel>(settings);
        }
    }
}
