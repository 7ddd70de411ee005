using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.ServiceModel.Description;

namespace KactusDiscovery
{
	/// <summary>
	/// Mono no entrega a su serializador los ServiceKnownType de las operaciones, y sin ellos un
	/// object[] no viaja en un parametro object. Este comportamiento se lo agrega a cada operacion.
	/// </summary>
	public class TiposConocidos : DataContractSerializerOperationBehavior
	{
		public TiposConocidos(OperationDescription operacion) : base(operacion)
		{
		}

		public override XmlObjectSerializer CreateSerializer(Type type, string name, string ns, IList<Type> knownTypes)
		{
			return base.CreateSerializer(type, name, ns, new List<Type>(knownTypes) { typeof(object[]) });
		}

		public static void Aplicar(ContractDescription contrato)
		{
			foreach(OperationDescription operacion in contrato.Operations)
			{
				operacion.Behaviors.Remove<DataContractSerializerOperationBehavior>();
				operacion.Behaviors.Add(new TiposConocidos(operacion));
			}
		}
	}
}
