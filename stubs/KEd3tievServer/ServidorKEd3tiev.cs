// Stand-in: hace las veces del servidor de aplicaciones que atiende IKEd3tievWCF, que aqui no se puede
// tener. No usa base de datos: guarda sus datos en memoria y calcula cada respuesta de lo que recibe.
using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;
using System.ServiceModel.Description;
using System.Threading;
using KactusDiscovery;
using KEd3tievBD.ServiceReference;

namespace KEd3tievServer
{
	// IncludeExceptionDetailInFaults: sin el, Mono no envia el texto de un FaultException al cliente.
	[ServiceBehavior(InstanceContextMode = InstanceContextMode.PerSession, IncludeExceptionDetailInFaults = true)]
	public class ServidorKEd3tiev : IKEd3tievWCF
	{
		#region Datos
		// Un almacen para todo el proceso: nombre del proveedor -> filas, y sus parametros.
		private static readonly Dictionary<string, List<object>> Proveedores = new Dictionary<string, List<object>>();
		private static readonly Dictionary<string, object> Parametros = new Dictionary<string, object>();

		private string usuario;
		private string empresa;
		#endregion

		#region Hosting
		public static ServiceHost Abrir(int puerto)
		{
			ServiceHost host = new ServiceHost(typeof(ServidorKEd3tiev));
			ServiceEndpoint endpoint = host.AddServiceEndpoint(typeof(IKEd3tievWCF), new NetTcpBinding(SecurityMode.None), "net.tcp://localhost:" + puerto + "/");
			TiposConocidos.Aplicar(endpoint.Contract);
			host.Open();
			return host;
		}

		public static void Main(string[] args)
		{
			Abrir(int.Parse(args[0]));
			Console.WriteLine("Servidor escuchando en el puerto " + args[0] + " (Ctrl+C para terminar)");
			Thread.Sleep(Timeout.Infinite);
		}
		#endregion

		#region Auxiliares
		private void Verificar()
		{
			if(usuario == null)
			{
				throw new FaultException("La sesion no ha iniciado: llame primero a ProgramLogin");
			}
		}

		private object[] Filas(string ProviderName)
		{
			Verificar();
			lock(Proveedores)
			{
				if(!Proveedores.ContainsKey(ProviderName))
				{
					throw new FaultException("No existe el proveedor " + ProviderName);
				}
				return Proveedores[ProviderName].ToArray();
			}
		}
		#endregion

		#region IAppServer
		public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
		{
			Verificar();
			lock(Proveedores)
			{
				if(!Proveedores.ContainsKey(ProviderName))
				{
					Proveedores[ProviderName] = new List<object>();
				}
				Proveedores[ProviderName].AddRange((object[])Delta);
			}
			ErrorCount = 0;
			return null;
		}

		public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object[] Params, ref object OwnerData)
		{
			object[] filas = Filas(ProviderName);
			if(Count >= 0)
			{
				filas = filas.Take(Count).ToArray();
			}
			RecsOut = filas.Length;
			return filas;
		}

		public object AS_DataRequest(string ProviderName, object[] Data)
		{
			Verificar();
			return Data;
		}

		public object AS_GetProviderNames()
		{
			Verificar();
			lock(Proveedores)
			{
				return Proveedores.Keys.Cast<object>().ToArray();
			}
		}

		public object AS_GetParams(string ProviderName, ref object OwnerData)
		{
			Verificar();
			lock(Proveedores)
			{
				object parametros;
				Parametros.TryGetValue(ProviderName, out parametros);
				return parametros;
			}
		}

		public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
		{
			return Filas(ProviderName)[Convert.ToInt32(Row)];
		}

		public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
		{
			Verificar();
			lock(Proveedores)
			{
				Parametros[ProviderName] = Params;
			}
		}
		#endregion

		#region Metodos del servidor
		public int ProgramLogin(object[] pDataIN, out object[] pDataOUT, out string pStError)
		{
			string usuarioIN = Convert.ToString(pDataIN[0]);
			if(usuarioIN == "")
			{
				pDataOUT = null;
				pStError = "Usuario no valido: el usuario esta vacio";
				return 1;
			}
			usuario  = usuarioIN;
			pDataOUT = new object[] { usuario };
			pStError = "";
			return 0;
		}

		public int Generic(object[] pDataIN, out object[] pDataOUT)
		{
			Verificar();
			pDataOUT = pDataIN;
			return pDataIN.Length;
		}

		public DateTime BuscarFechaServidor()
		{
			Verificar();
			return DateTime.Now;
		}

		public void ActualizarSalidas(string pStCodProg)
		{
			Verificar();
			Console.WriteLine("Salida del programa " + pStCodProg + " del usuario " + usuario);
		}

		public void BuscarPathProgramaArreglo(object[] pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object[] pDataOUT)
		{
			Verificar();
			pDataOUT = pArrPrograma.Select(codigo => (object)(empresa + "/" + codigo)).ToArray();
		}

		public int GenerarRMT(object[] pDataIN)
		{
			Verificar();
			return pDataIN.Length;
		}

		public void AsignaEmpresa(object[] pDataIN)
		{
			Verificar();
			empresa = Convert.ToString(pDataIN[0]);
		}

		public int EjecutarSQL(object[] pDataIN, out object[] pDataOUT, out string pStError)
		{
			Verificar();
			if(Convert.ToString(pDataIN[0]) == "")
			{
				pDataOUT = null;
				pStError = "El texto SQL esta vacio";
				return 1;
			}
			pDataOUT = pDataIN.Skip(1).ToArray();
			pStError = "";
			return 0;
		}
		#endregion
	}
}
