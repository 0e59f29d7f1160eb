using System.ServiceModel;

namespace KactusDiscovery
{
    /// <summary>
    /// Opens a session channel of contract T to the application server at the given host name and
    /// TCP port.
    /// </summary>
    public class ServiceWrapper<T>
    {
        public ServiceWrapper(string host, string port)
        {
            // No transport security: the contract requires a session, and Mono has no Windows security.
            var factory = new ChannelFactory<T>(new NetTcpBinding(SecurityMode.None),
                new EndpointAddress("net.tcp://" + host + ":" + port + "/KNmPaptuWCF"));
            Channel = factory.CreateChannel();
        }

        public T Channel { get; private set; }
    }
}
