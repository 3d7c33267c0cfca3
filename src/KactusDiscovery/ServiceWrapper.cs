namespace KGnLgepxBD.KactusDiscovery
{
    using System.ServiceModel;

    /// <summary>
    /// Creates the client channel for contract T at net.tcp://valueA/valueB, where valueA is the
    /// server's host and port and valueB the service's name. The contract requires a session, so
    /// the binding is net.tcp, without security.
    /// </summary>
    public class ServiceWrapper<T>
    {
        public T Channel { get; private set; }

        public ServiceWrapper(string valueA, string valueB)
        {
            NetTcpBinding binding = new NetTcpBinding(SecurityMode.None);
            EndpointAddress address = new EndpointAddress("net.tcp://" + valueA + "/" + valueB);
            Channel = new ChannelFactory<T>(binding, address).CreateChannel();
        }
    }
}
