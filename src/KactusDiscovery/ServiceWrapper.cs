using System.ServiceModel;

namespace KactusDiscovery
{
    /// <summary>
    /// Creates the client channel of contract T for the service valueB on the server valueA
    /// (host[:port]) over net.tcp, which gives the session the contract requires.
    /// </summary>
    public class ServiceWrapper<T>
    {
        public ServiceWrapper(string valueA, string valueB)
        {
            var address = new EndpointAddress("net.tcp://" + valueA + "/" + valueB);
            Channel = new ChannelFactory<T>(new NetTcpBinding(SecurityMode.None), address).CreateChannel();
        }

        public T Channel { get; private set; }
    }
}
