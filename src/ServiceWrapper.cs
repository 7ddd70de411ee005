using System.ServiceModel;

namespace KactusDiscovery
{
	/// <summary>
	/// Abre un canal del contrato T hacia el servidor de aplicaciones: valueA es el host y valueB el
	/// puerto, por net.tcp sin seguridad. La sesion que pide el contrato la da el transporte de net.tcp.
	/// </summary>
	public class ServiceWrapper<T>
	{
		private T channel;

		public ServiceWrapper(string valueA, string valueB)
		{
			ChannelFactory<T> factory = new ChannelFactory<T>(new NetTcpBinding(SecurityMode.None), new EndpointAddress("net.tcp://" + valueA + ":" + valueB + "/"));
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
