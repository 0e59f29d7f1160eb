using System.ServiceModel;

namespace KactusDiscovery
{
    /// <summary>
    /// Opens a session channel of contract T to the application server at valueA (host name) and
    /// valueB (TCP port).
    /// </summary>
    public class ServiceWrapper<T>
    {
        public ServiceWrapper(string valueA, string valueB)
        {
            // No transport security: the contract requires a session, and Mono has no Windows security.
            var factory = new ChannelFactory<T>(new NetTcpBinding(SecurityMode.None),
                new EndpointAddress("net.tcp://" + valueA + ":" + valueB + "/KNmPaptuWCF"));
            Channel = factory.CreateChannel();
        }

        public T Channel { get; private set; }
    }
}
