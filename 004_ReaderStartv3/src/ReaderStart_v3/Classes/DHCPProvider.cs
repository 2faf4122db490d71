/*
 * Runs a DHCP server on UDP port 67: Start binds the socket and launches a receive loop, each
 * BOOTREQUEST is handled under a lock on the reader table, and replies are broadcast to port 68. A
 * DISCOVER adds or counts a reader keyed by MAC text; once IPAddressToAssign is set, the next
 * DISCOVER gets an OFFER, and a REQUEST after it gets an ACK and removes the reader. Stop cancels
 * the loop, closes the socket and forgets all readers.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;

namespace ReaderStartV3.Classes
{
    /// <summary>
    /// Answers the DHCP requests of readers without an IP address: each DISCOVER is counted per reader, and a reader
    /// that was given an address (IPAddressToAssign) gets an OFFER and, on its REQUEST, an ACK.
    /// </summary>
    public class DHCPProvider
    {
        private const int ServerPort = 67;
        private const int ClientPort = 68;
        private const byte Discover = 1, Offer = 2, Request = 3, Ack = 5;

        /// <summary>
        /// Only passed on to each ReaderWithoutIPAddressClass built from a received packet.
        /// </summary>
        private readonly Func<Task> _loadFactoryDefaultsOnReaderWithoutIPAddress;
        /// <summary>
        /// Touched only inside lock (_readers), because the receive loop runs off the calling
        /// thread while Stop may clear the table.
        /// </summary>
        private readonly Dictionary<string, ReaderWithoutIPAddressClass> _readers = new Dictionary<string, ReaderWithoutIPAddressClass>();
        private UdpClient _udpClient;
        private CancellationTokenSource _cancellationTokenSource;

        public event EventHandler<ReaderWithoutIPAddressClass> DiscoverCountChanged;
        public event EventHandler<ReaderWithoutIPAddressClass> ACKSent;

        public DHCPProvider(Func<Task> loadFactoryDefaultsOnReaderWithoutIPAddress)
        {
            _loadFactoryDefaultsOnReaderWithoutIPAddress = loadFactoryDefaultsOnReaderWithoutIPAddress;
        }

        public void Start()
        {
            // Lets Start be called again to rebind: the old loop is cancelled, its socket closed
            // and the table emptied.
            Stop();
            try
            {
                _udpClient = new UdpClient(new IPEndPoint(IPAddress.Any, ServerPort)) { EnableBroadcast = true };
            }
            catch (SocketException)
            {
                // If port 67 cannot be bound, Start returns quietly and no requests are answered.
                _udpClient = null;
                return;
            }
            _cancellationTokenSource = new CancellationTokenSource();
            // The loop gets its own socket and token, so a later Start does not disturb an old
            // loop still finishing. The task is not awaited.
            _ = ReceiveTask(_udpClient, _cancellationTokenSource.Token);
        }

        public void Stop()
        {
            _cancellationTokenSource?.Cancel();
            // Closing the socket also ends a pending ReceiveAsync; the loop catches that and
            // returns.
            _udpClient?.Close();
            _udpClient = null;
            lock (_readers)
            {
                _readers.Clear();
            }
        }

        private async Task ReceiveTask(UdpClient udpClient, CancellationToken cancellationToken)
        {
            while (!cancellationToken.IsCancellationRequested)
            {
                UdpReceiveResult received;
                try
                {
                    received = await udpClient.ReceiveAsync(cancellationToken).ConfigureAwait(false);
                }
                catch (Exception ex) when (ex is OperationCanceledException || ex is ObjectDisposedException || ex is SocketException)
                {
                    return;
                }

                var packet = new ReaderWithoutIPAddressClass(received.Buffer, _loadFactoryDefaultsOnReaderWithoutIPAddress);
                // Only BOOTREQUESTs (op 1) with a one-byte message type option go on; other
                // datagrams are dropped.
                if (packet.Op == 1 && packet.Options != null && packet.Options.TryGetValue(EnumDHCPOption.MessageType, out var messageType) && messageType.Length == 1)
                {
                    lock (_readers)
                    {
                        HandleRequest(udpClient, packet, messageType[0]);
                    }
                }
            }
        }

        private void HandleRequest(UdpClient udpClient, ReaderWithoutIPAddressClass packet, byte messageType)
        {
            var macAddress = packet.MACAddressAsString;
            switch (messageType)
            {
                case Discover:
                    // A DISCOVER from an unknown MAC stores this packet as the reader, and repeats
                    // only raise its count. Events run on the loop's thread while the lock is
                    // held.
                    if (!_readers.TryGetValue(macAddress, out var reader))
                    {
                        reader = packet;
                        _readers.Add(macAddress, reader);
                    }
                    reader.DiscoverCount++;
                    DiscoverCountChanged?.Invoke(this, reader);
                    if (reader.IPAddressToAssign != null)
                    {
                        Reply(udpClient, packet, reader.IPAddressToAssign, Offer);
                        reader.OfferSent = true;
                    }
                    break;

                case Request:
                    // Only a reader that was sent an OFFER and still has an address is
                    // acknowledged. Removing it means a later DISCOVER starts a new count.
                    if (_readers.TryGetValue(macAddress, out reader) && reader.OfferSent && reader.IPAddressToAssign != null)
                    {
                        Reply(udpClient, packet, reader.IPAddressToAssign, Ack);
                        _readers.Remove(macAddress);
                        ACKSent?.Invoke(this, reader);
                    }
                    break;
            }
        }

        private static void Reply(UdpClient udpClient, ReaderWithoutIPAddressClass packet, byte[] ipAddressToAssign, byte messageType)
        {
            var (serverAddress, subnetMask) = GetServerAddress(new IPAddress(ipAddressToAssign));
            // Turns the request into the reply in place: op 2 marks a BOOTREPLY, yiaddr is the
            // assigned address and siaddr this host. The options become message type, server
            // identifier, subnet mask and an all-ones lease time, which DHCP treats as infinite.
            packet.Op = 2;
            packet.Hops = 0;
            packet.CIAddr = new byte[4];
            packet.YIAddr = ipAddressToAssign;
            packet.SIAddr = serverAddress.GetAddressBytes();
            packet.Options = new Dictionary<EnumDHCPOption, byte[]>();
            packet.SetOption(EnumDHCPOption.MessageType, messageType);
            packet.SetOption(EnumDHCPOption.ServerIdentifier, serverAddress.GetAddressBytes());
            packet.SetOption(EnumDHCPOption.SubnetMask, subnetMask.GetAddressBytes());
            packet.SetOption(EnumDHCPOption.LeaseTime, 0xFF, 0xFF, 0xFF, 0xFF);
            var data = packet.GetDataToSend();
            if (data != null)
            {
                try
                {
                    // The reply is broadcast because the reader has no address yet. Send errors on
                    // a closed socket are ignored.
                    udpClient.Send(data, data.Length, new IPEndPoint(IPAddress.Broadcast, ClientPort));
                }
                catch (Exception ex) when (ex is ObjectDisposedException || ex is SocketException)
                {
                }
            }
        }

        /// <summary>
        /// The local IPv4 address (and its mask) in the subnet of the address to assign, else the first local one
        /// </summary>
        private static (IPAddress address, IPAddress mask) GetServerAddress(IPAddress ipAddressToAssign)
        {
            // Covers the non-loopback IPv4 unicast addresses of interfaces that are up. If there
            // are none, the reply names IPAddress.Any with mask bytes 255,255,255,0.
            var addresses = NetworkInterface.GetAllNetworkInterfaces()
                .Where(c => c.OperationalStatus == OperationalStatus.Up)
                .SelectMany(c => c.GetIPProperties().UnicastAddresses)
                .Where(c => c.Address.AddressFamily == AddressFamily.InterNetwork && !IPAddress.IsLoopback(c.Address))
                .ToList();
            var inSubnet = addresses.FirstOrDefault(c => SameSubnet(c.Address, ipAddressToAssign, c.IPv4Mask));
            var local = inSubnet ?? addresses.FirstOrDefault();
            return local != null ? (local.Address, local.IPv4Mask) : (IPAddress.Any, new IPAddress(new byte[] { 255, 255, 255, 0 }));
        }

        private static bool SameSubnet(IPAddress a, IPAddress b, IPAddress mask)
        {
            var x = a.GetAddressBytes();
            var y = b.GetAddressBytes();
            var m = mask.GetAddressBytes();
            // Each of the four bytes must agree under the mask; for example, with mask bytes
            // 255,255,255,0 only the first three bytes are compared.
            return Enumerable.Range(0, 4).All(i => (x[i] & m[i]) == (y[i] & m[i]));
        }
    }
}
