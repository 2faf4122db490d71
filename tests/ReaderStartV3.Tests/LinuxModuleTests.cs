using System.Reflection;
using System.Text;
using System.Threading.Tasks;
using System.Xml;
using System.Xml.Linq;
using Caliburn.Micro;
using ClassLibrary;
using ReaderFunctionsClass;
using ReaderStartV3.Classes;
using ReaderStartV3.Globals;
using ReaderStartV3.ViewModels;
using RRU4DotNet;
using Xunit;

namespace ReaderStartV3.Tests
{
    /// <summary>The Linux module windows against the simulated reader's Linux module. Their public actions and the XML
    /// requests they write need WPF (message boxes, App.XmlWriterSettingsReader), so the tests call the tasks and classes behind them.</summary>
    [Collection("Reader")]
    public class LinuxModuleTests
    {
        private const BindingFlags Private = BindingFlags.NonPublic | BindingFlags.Instance;
        private readonly ReaderFixture _fixture;

        public LinuxModuleTests(ReaderFixture fixture) => _fixture = fixture;

        private static T New<T>(params object[] args) => (T)typeof(T).GetConstructors(Private)[0].Invoke(args);

        [Fact]
        public async Task LinuxPassword_ChangeIsRefusedWithAWrongOldPasswordAndTakenWithTheRightOne()
        {
            var module = _fixture.Fresh().LinuxModule = new SimulatedLinuxModule();
            module.Passwords["root"] = MD5SaltEncryptionClass.MD5SaltEncrypt("old");
            var window = New<WindowChangeLinuxPasswordViewModel>(null, _fixture.GlobalReader);
            window.NewPassword = window.NewPasswordRepeat = "new";
            var change = typeof(WindowChangeLinuxPasswordViewModel).GetMethod("ChangeLinuxPasswordTask", Private);

            window.OldPassword = "wrong";
            var (refused, _) = await (Task<(bool, string)>)change.Invoke(window, null);
            window.OldPassword = "old";
            var (changed, _) = await (Task<(bool, string)>)change.Invoke(window, null);

            Assert.False(refused);
            Assert.True(changed);
            var hash = module.Passwords["root"];
            Assert.Equal(MD5SaltEncryptionClass.MD5SaltEncrypt("new", hash.Split('$')[2]), hash);
        }

        private static async Task<XmlDocument> Configurator(ReaderFunctions.EnumRRU4Configurator command, XElement request)
        {
            var result = await ReaderFunctions.RRU4ConfiguratorTask(command, Encoding.UTF8.GetBytes(request.ToString()));
            Assert.Equal((tReaderErrorCode.NOERROR, false, tResultFlag.NOERROR), (result.ReaderErrorCode, result.Timeout, result.ResultFlag));
            var answer = new XmlDocument();
            if (result.ResultData?.Length > 0) answer.LoadXml(Encoding.UTF8.GetString(result.ResultData));
            return answer;
        }

        /// <summary>The request of GetIPv4ConfigurationTask: empty elements name what is wanted.</summary>
        private static XElement IPv4Request(string name, params object[] values) =>
            new XElement("RRU4Configuration", new XElement("Network", new XElement(name, new XElement("IPv4",
                new XElement("DHCP", values[0]), new XElement("IPAddress", values[1]), new XElement("SubnetMask", values[2]), new XElement("Gateway", values[3])))));

        [Fact]
        public async Task LinuxConfiguration_ReadsAnInterfacesIPv4ConfigurationAndWritesAChangedOneBack()
        {
            var module = _fixture.Fresh().LinuxModule = new SimulatedLinuxModule();
            module.Configuration.Element("Network").Add(new XElement("eth1", new XElement("IPv4", new XElement("DHCP", "false"),
                new XElement("IPAddress", "10.0.0.5"), new XElement("SubnetMask", "255.0.0.0"), new XElement("Gateway", "10.0.0.1"), new XElement("KeepAliveTime", "10"))));
            var eventAggregator = new EventAggregator();
            var configuration = New<LinuxConfigurationClass>(eventAggregator, null, _fixture.GlobalReader, new ApplicationSettings(eventAggregator));
            configuration.Interface = "eth1";

            Assert.True(configuration.ParseIPv4ConfigurationFromXML(await Configurator(ReaderFunctions.EnumRRU4Configurator.GetConfig, IPv4Request("eth1", "", "", "", ""))));
            var read = configuration.LinuxConfigurationIPv4;
            read.IPAddressAsString = "10.0.0.7";
            await Configurator(ReaderFunctions.EnumRRU4Configurator.SetConfig, IPv4Request("eth1", read.DHCP, read.IPAddressAsString, read.SubnetMaskAsString, read.GatewayAsString));
            configuration.ParseIPv4ConfigurationFromXML(await Configurator(ReaderFunctions.EnumRRU4Configurator.GetConfig, IPv4Request("eth1", "", "", "", "")));

            Assert.Equal(("10.0.0.7", "255.0.0.0", "10.0.0.1"), (configuration.LinuxConfigurationIPv4.IPAddressAsString, configuration.LinuxConfigurationIPv4.SubnetMaskAsString, configuration.LinuxConfigurationIPv4.GatewayAsString));
            Assert.Equal("10", (string)module.Configuration.Element("Network").Element("eth1").Element("IPv4").Element("KeepAliveTime"));
        }
    }
}
