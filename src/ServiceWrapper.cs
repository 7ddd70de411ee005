using System.ServiceModel;

namespace KactusDiscovery
{
	/// <summary>
	/// Abre un canal del contrato T hacia el servidor de aplicaciones en servidor:puerto, por net.tcp
	/// sin seguridad. La sesion que pide el contrato la da el transporte de net.tcp.
	/// </summary>
	public class ServiceWrapper<T>
	{
		private T channel;

		public ServiceWrapper(string servidor, string puerto)
		{
			ChannelFactory<T> factory = new ChannelFactory<T>(new NetTcpBinding(SecurityMode.None), new EndpointAddress("net.tcp://" + servidor + ":" + puerto + "/"));
			TiposConocidos.Aplicar(factory.Endpoint.Contract);
			channel = factory.CreateChannel();
			// La fabrica se libera con su canal, al cerrarlo o abortarlo.
			((ICommunicationObject)channel).Closed += delegate { factory.Abort(); };
		}

		public T Channel
		{
			get { return channel; }
		}
	}
}
