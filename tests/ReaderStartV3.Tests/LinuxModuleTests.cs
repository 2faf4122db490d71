/*
 * Exercises the Linux module jobs against a SimulatedLinuxModule attached to the reader from
 * Fresh(). Private view model tasks are reached through reflection. Configurator sends hand-built
 * RRU4Configuration XML through RRU4ConfiguratorTask, asserts the call succeeded, and returns the
 * answer as an XmlDocument. Each test then checks the module's stored Configuration or Passwords,
 * or what the configuration class parses back.
 */
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading.Tasks;
using System.Xml;
using System.Xml.Linq;
using Caliburn.Micro;
using Effects;
using ClassLibrary;
using ReaderFunctionsClass;
using ReaderStartV3.Classes;
using ReaderStartV3.Enums;
using ReaderStartV3.Globals;
using ReaderStartV3.ViewModels;
using RRU4DotNet;
using Xunit;
using static ReaderStartV3.Tests.ReaderFixture;

namespace ReaderStartV3.Tests
{
    /// <summary>The Linux module windows against the simulated reader's Linux module. Their public actions and the XML
    /// requests they write need WPF (message boxes, the dialog manager, App.XmlWriterSettingsReader), so the tests call the tasks
    /// and classes behind them and send the requests those write.</summary>
    [Collection("Reader")]
    public class LinuxModuleTests
    {
        /// <summary>
        /// Selects private instance methods for the reflection calls to ChangeLinuxPasswordTask and
        /// SetDNSServerAsync.
        /// </summary>
        private const BindingFlags Private = BindingFlags.NonPublic | BindingFlags.Instance;
        private readonly ReaderFixture _fixture;

        public LinuxModuleTests(ReaderFixture fixture) => _fixture = fixture;

        [Fact]
        public async Task LinuxPassword_ChangeIsRefusedWithAWrongOldPasswordAndTakenWithTheRightOne()
        {
            var module = _fixture.Fresh().LinuxModule = new SimulatedLinuxModule();
            // The module stores root's password as a salted MD5 hash of "old".
            module.Passwords["root"] = MD5SaltEncryptionClass.MD5SaltEncrypt("old");
            var window = New<WindowChangeLinuxPasswordViewModel>(null, _fixture.GlobalReader);
            window.NewPassword = window.NewPasswordRepeat = "new";
            var change = typeof(WindowChangeLinuxPasswordViewModel).GetMethod("ChangeLinuxPasswordTask", Private);

            window.OldPassword = "wrong";
            // The task returns a success flag and a message; both calls use the same new password,
            // and only the old password differs.
            var (refused, _) = await (Task<(bool, string)>)change.Invoke(window, null);
            window.OldPassword = "old";
            var (changed, _) = await (Task<(bool, string)>)change.Invoke(window, null);

            Assert.False(refused);
            Assert.True(changed);
            var hash = module.Passwords["root"];
            // The stored value is checked by hashing "new" again with its third '$'-separated
            // field, so equality shows the module stored a hash of the new password.
            Assert.Equal(MD5SaltEncryptionClass.MD5SaltEncrypt("new", hash.Split('$')[2]), hash);
        }

        private static async Task<XmlDocument> Configurator(ReaderFunctions.EnumRRU4Configurator command, XElement request)
        {
            var result = await ReaderFunctions.RRU4ConfiguratorTask(command, Encoding.UTF8.GetBytes(request.ToString()));
            // Any reader error, timeout or failing result flag stops the test here, so callers
            // deal only with the XML.
            Assert.Equal((tReaderErrorCode.NOERROR, false, tResultFlag.NOERROR), (result.ReaderErrorCode, result.Timeout, result.ResultFlag));
            var answer = new XmlDocument();
            // An empty answer leaves an XmlDocument without a root element, which the set calls
            // discard.
            if (result.ResultData?.Length > 0) answer.LoadXml(Encoding.UTF8.GetString(result.ResultData));
            return answer;
        }

        /// <summary>The request of GetIPv4ConfigurationTask: empty elements name what is wanted.</summary>
        private static XElement IPv4Request(string name, params object[] values) =>
            new XElement("RRU4Configuration", new XElement("Network", new XElement(name, new XElement("IPv4",
                new XElement("DHCP", values[0]), new XElement("IPAddress", values[1]), new XElement("SubnetMask", values[2]), new XElement("Gateway", values[3])))));

        /// <summary>The connection tab fills GlobalReader.LinuxModuleConfigurations, and the class writes its requests, with
        /// App.XmlWriterSettingsReader: the interface's configuration with GetIPv4ConfigurationTask's and SetIPv4ConfigurationTask's requests.</summary>
        [Fact]
        public async Task LinuxConfiguration_ReadsAnInterfacesIPv4ConfigurationAndWritesAChangedOneBack()
        {
            var module = _fixture.Fresh().LinuxModule = new SimulatedLinuxModule();
            // eth1 gets a KeepAliveTime that no request names, so the final assertion can show the
            // set request leaves it in place.
            module.Configuration.Element("Network").Add(new XElement("eth1", new XElement("IPv4", new XElement("DHCP", "false"),
                new XElement("IPAddress", "10.0.0.5"), new XElement("SubnetMask", "255.0.0.0"), new XElement("Gateway", "10.0.0.1"), new XElement("KeepAliveTime", "10"))));
            var eventAggregator = new EventAggregator();
            var configuration = New<LinuxConfigurationClass>(eventAggregator, null, _fixture.GlobalReader, new ApplicationSettings(eventAggregator));
            configuration.Interface = "eth1";

            // Four empty values ask for DHCP, address, mask and gateway, and the parse of the
            // answer must succeed.
            Assert.True(configuration.ParseIPv4ConfigurationFromXML(await Configurator(ReaderFunctions.EnumRRU4Configurator.GetConfig, IPv4Request("eth1", "", "", "", ""))));
            var read = configuration.LinuxConfigurationIPv4;
            // Only the address changes; DHCP, mask and gateway are sent back as read.
            read.IPAddressAsString = "10.0.0.7";
            await Configurator(ReaderFunctions.EnumRRU4Configurator.SetConfig, IPv4Request("eth1", read.DHCP, read.IPAddressAsString, read.SubnetMaskAsString, read.GatewayAsString));
            configuration.ParseIPv4ConfigurationFromXML(await Configurator(ReaderFunctions.EnumRRU4Configurator.GetConfig, IPv4Request("eth1", "", "", "", "")));

            Assert.Equal(("10.0.0.7", "255.0.0.0", "10.0.0.1"), (configuration.LinuxConfigurationIPv4.IPAddressAsString, configuration.LinuxConfigurationIPv4.SubnetMaskAsString, configuration.LinuxConfigurationIPv4.GatewayAsString));
            Assert.Equal("10", (string)module.Configuration.Element("Network").Element("eth1").Element("IPv4").Element("KeepAliveTime"));
        }

        /// <summary>SetDNSServer reads back through GetDNSServerAsync, whose request needs App.XmlWriterSettingsReader: its SetDNSServerAsync.</summary>
        [Fact]
        public async Task LinuxDNS_TheNameServersAndSearchDomainEnteredAreSetOnTheLinuxModule()
        {
            var module = _fixture.Fresh().LinuxModule = new SimulatedLinuxModule();
            // DNSServer2 is empty, and the assertions expect only the two non-empty servers as
            // NameServer elements, in order, plus the search domain.
            var window = new WindowLinuxModuleDNSServerSettingsViewModel { DNSServer1 = "10.0.0.53", DNSServer2 = "", DNSServer3 = "10.0.0.54", Search = "example.org" };

            await (Task)typeof(WindowLinuxModuleDNSServerSettingsViewModel).GetMethod("SetDNSServerAsync", Private).Invoke(window, null);

            var dns = module.Configuration.Element("DNS");
            Assert.Equal(GlowBehavior.GlowState.OK, window.SetDNSServerGlowState);
            Assert.Equal(new[] { "10.0.0.53", "10.0.0.54" }, dns.Elements("NameServer").Select(c => c.Value));
            Assert.Equal("example.org", (string)dns.Element("Search"));
        }

        /// <summary>The requests of WLANGetConfigurationTask (empty elements name what is wanted) and WLANSetConfigurationTask.</summary>
        private static XElement WLANRequest(string name, object autoStart, object accessPoints) =>
            new XElement("RRU4Configuration", new XElement("Network", new XElement(name, new XElement("General", new XElement("AutoStart", autoStart)), new XElement("AccessPoints", accessPoints))));

        /// <summary>WLANAddAccessPoint shows the window through the dialog manager (WPF): the window set up as WLANAddEditDeleteAccessPoint
        /// sets it up, its access point added to the interface's list on OK, then written and read back.</summary>
        [Fact]
        public async Task WLANAccessPoint_AddedThroughTheWindowIsWrittenToTheLinuxModuleAndReadBack()
        {
            _fixture.Fresh().LinuxModule = new SimulatedLinuxModule();
            var eventAggregator = new EventAggregator();
            var settings = new ApplicationSettings(eventAggregator);
            var configuration = New<LinuxConfigurationClass>(eventAggregator, null, _fixture.GlobalReader, settings);
            configuration.Interface = "wlan0";
            // The get request puts a Password attribute set to true on AccessPoints, and the
            // answer is parsed into LinuxConfigurationWiFi.
            configuration.ParseWLANConfigurationFromXML(await Configurator(ReaderFunctions.EnumRRU4Configurator.GetConfig, WLANRequest("wlan0", "", new XAttribute("Password", true))));
            var accessPoint = new LinuxConfigurationWiFiAccessPointClass { ClearTextPassword = true };
            var window = new WindowAddEditAccessPointViewModel(settings);
            // Add mode ties the window to the configuration and to the new access point, as
            // WLANAddEditDeleteAccessPoint does.
            window.SetDependencies(configuration, accessPoint, EnumAddEditDelete.Add);

            (accessPoint.SSID, accessPoint.Password) = ("Lab", "short");
            // With the password "short", OK is disabled; with "long enough", OK sets Result.
            var withShortPassword = window.CanOK;
            accessPoint.Password = "long enough";
            window.OK();
            // The access point joins the interface's list only when the window's result is true.
            if (window.Result)
                configuration.LinuxConfigurationWiFi.AccessPoints.Add(accessPoint);
            var wifi = configuration.LinuxConfigurationWiFi;
            await Configurator(ReaderFunctions.EnumRRU4Configurator.SetConfig, WLANRequest("wlan0", wifi.AutoStart, wifi.AccessPoints.Select(c =>
                new XElement("AccessPoint", new XElement("SSID", c.SSID), new XElement("Password", c.ClearTextPassword ? $"\"{c.Password}\"" : c.Password)))));
            configuration.ParseWLANConfigurationFromXML(await Configurator(ReaderFunctions.EnumRRU4Configurator.GetConfig, WLANRequest("wlan0", "", new XAttribute("Password", true))));

            Assert.False(withShortPassword);
            Assert.Equal(("Lab", "long enough", true), configuration.LinuxConfigurationWiFi.AccessPoints.Select(c => (c.SSID, c.Password, c.ClearTextPassword)).Single());
        }
    }
}
