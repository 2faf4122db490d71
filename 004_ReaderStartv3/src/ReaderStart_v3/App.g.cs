#pragma warning disable 1591

namespace ReaderStartV3 {
    
    
    /// <summary>
    /// App
    /// </summary>
    public class App : System.Windows.Application {
        /// <summary>
        /// UTF8 Encoding without BOM
        /// </summary>
        public static System.Text.UTF8Encoding UTF8EncodingWithoutBOM;
        
        /// <summary>
        /// XML Writer settings for reader files
        /// </summary>
        public static System.Xml.XmlWriterSettings XmlWriterSettingsReader;
        
        /// <summary>
        /// XML Writer settings for user settings files
        /// </summary>
        public static System.Xml.XmlWriterSettings XmlWriterSettingsUser;
        
        private bool _contentLoaded;
        
        static App() {
            // UTF8 without BOM is important, otherwise we will get invalid token by the XML parser
            App.UTF8EncodingWithoutBOM = new System.Text.UTF8Encoding(false);
            
            // XML Writer settings for reader files
            App.XmlWriterSettingsReader = new System.Xml.XmlWriterSettings {
                Encoding = App.UTF8EncodingWithoutBOM,
                Async    = true
            };
            
            // XML writer settings for user settings files
            App.XmlWriterSettingsUser = new System.Xml.XmlWriterSettings {
                Encoding    = App.UTF8EncodingWithoutBOM,
                Async       = true,
                Indent      = true,
                IndentChars = "\t"
            };

            // Do globalization
            ReaderStartV3.Properties.Resources.Culture = new System.Globalization.CultureInfo(Utilities.UtilityFunctions.GetLCID());
            System.Globalization.CultureInfo.DefaultThreadCurrentCulture = ReaderStartV3.Properties.Resources.Culture;
            System.Globalization.CultureInfo.DefaultThreadCurrentUICulture = ReaderStartV3.Properties.Resources.Culture;
            System.Windows.FrameworkElement.LanguageProperty.OverrideMetadata(
                  typeof(System.Windows.FrameworkElement),
                  new System.Windows.FrameworkPropertyMetadata(System.Windows.Markup.XmlLanguage.GetLanguage(ReaderStartV3.Properties.Resources.Culture.IetfLanguageTag)));
            System.Windows.FrameworkContentElement.LanguageProperty.OverrideMetadata(
                  typeof(System.Windows.Documents.TextElement),
                  new System.Windows.FrameworkPropertyMetadata(System.Windows.Markup.XmlLanguage.GetLanguage(ReaderStartV3.Properties.Resources.Culture.IetfLanguageTag)));
        }
        
        protected override void OnStartup(System.Windows.StartupEventArgs e) {
            base.OnStartup(e);

            // NLog needs configuration data from resources
            NLog.LogManager.ConfigurationReloaded += (_, _) => UpdateNLogConfig();
            UpdateNLogConfig();
        }

        private static void UpdateNLogConfig() {
            if (NLog.LogManager.Configuration != null)
                NLog.LogManager.Configuration.Variables["company"] = Classes.OEMClass.OEMCompany;
        }

        protected override void OnExit(System.Windows.ExitEventArgs e) {
            NLog.LogManager.Shutdown();

            base.OnExit(e);
        }

        public App() {
            // periodically inform wpf about changed canexecutes, to reflect translations and actually trigger tooltips
            System.Windows.Threading.DispatcherTimer dispatcherTimer = new System.Windows.Threading.DispatcherTimer {
                Interval = System.TimeSpan.FromMilliseconds(250)
            };
            dispatcherTimer.Tick += delegate {
                System.Windows.Input.CommandManager.InvalidateRequerySuggested();
            };
            dispatcherTimer.Start();
            
            this.InitializeComponent();
        }
        
        /// <summary>
        /// InitializeComponent
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [System.CodeDom.Compiler.GeneratedCodeAttribute("PresentationBuildTasks", "4.0.0.0")]
        public void InitializeComponent() {
            if (_contentLoaded) {
                return;
            }
            _contentLoaded = true;
            System.Uri resourceLocater = new System.Uri("/ReaderStart v3;component/app.xaml", System.UriKind.Relative);
            
            #line 1 "..\..\App.xaml"
            System.Windows.Application.LoadComponent(this, resourceLocater);
            
            #line default
            #line hidden
        }
        
        [System.STAThreadAttribute()]
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [System.CodeDom.Compiler.GeneratedCodeAttribute("PresentationBuildTasks", "4.0.0.0")]
        public static void Main() {
            System.Windows.SplashScreen splashScreen = new System.Windows.SplashScreen("oem/splashscreen.png");
            splashScreen.Show(true);

            App app = new App();
            app.InitializeComponent();
            app.Run();
        }
    }
}

#pragma warning restore 1591
