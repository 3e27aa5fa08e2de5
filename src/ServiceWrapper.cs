namespace KactusDiscovery
{
    using System.ServiceModel;

    /// <summary>
    /// Builds the sessionful net.tcp channel to the application server at net.tcp://server:port/.
    /// </summary>
    public class ServiceWrapper<T>
    {
        public T Channel { get; private set; }

        public ServiceWrapper(string server, string port)
        {
            var factory = new ChannelFactory<T>(new NetTcpBinding(SecurityMode.None),
                "net.tcp://" + server + ":" + port + "/" + typeof(T).Name);
            Channel = factory.CreateChannel();
        }
    }
}
