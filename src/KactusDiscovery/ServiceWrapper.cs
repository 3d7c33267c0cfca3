namespace KGnLgepxBD.KactusDiscovery
{
    using System.ServiceModel;

    /// <summary>
    /// Creates the client channel for contract T at net.tcp://server/service, where server is the
    /// host and port of the application server and service the service's name. The contract
    /// requires a session, so the binding is net.tcp, without security.
    /// </summary>
    public class ServiceWrapper<T>
    {
        public T Channel { get; private set; }

        public ServiceWrapper(string server, string service)
        {
            NetTcpBinding binding = new NetTcpBinding(SecurityMode.None);
            EndpointAddress address = new EndpointAddress("net.tcp://" + server + "/" + service);
            Channel = new ChannelFactory<T>(binding, address).CreateChannel();
        }
    }
}
