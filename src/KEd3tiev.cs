/*
 * Exposes a session-based WCF service to COM clients by forwarding each AS_* provider call and
 * each IKEd3tiev call one to one onto an IKEd3tievWCF channel. Along the way it turns loosely
 * typed COM arguments into the object arrays the contract expects. Callers must call Set_Appserver
 * and then ProgramLogin first; until then the channel field is null, and any forwarded call ends
 * as a COMException naming NullReferenceException. The endpoint and the last login payload are
 * kept in fields so InicializaServer can rebuild the channel and log in again. Service faults
 * become COMExceptions; on transport failures or timeouts some methods reconnect and retry once,
 * while the rest report the inactivity message instead.
 */
using System;
using System.Runtime.InteropServices;
using System.ServiceModel;
using System.Windows;
using System.Security.Cryptography;
using KEd3tievBD.ServiceReference;
using KactusDiscovery;


namespace KEd3tievBD
{
	#region Interfaces
	/// <summary>
	/// COM contract implemented by KEd3tiev; parameters typed object marshal as VARIANTs, so the
	/// class can accept and return the arrays the service uses.
	/// </summary>
	[ComVisible(true)]
	[Guid("42E742FD-3E4E-4696-A929-A99ECA3D8EDE")]
	public interface IKEd3tiev
	{ 
		// metodos transaccionales

		void Set_Appserver(string servidor, string puerto);
		/// <summary>
		/// Call only after Set_Appserver; the input given here is remembered and replayed on every
		/// automatic reconnection.
		/// </summary>
		int ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError);

		// metodos no transaccionales
		int Generic(object pDataIN, out object pDataOUT);
		DateTime BuscarFechaServidor();
		void ActualizarSalidas(string pStCodProg);
		void BuscarPathProgramaArreglo(object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object pDataOUT);
		int GenerarRMT(object pDataIN);
		void AsignaEmpresa(object pDataIN);
		int EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError);
	}
	#endregion





	#region Implementation
	/// <summary>
	/// AutoDual builds a class interface over all public members, so COM clients reach both the
	/// AS_* methods and the IKEd3tiev methods on one object; the ProgId allows creation by name.
	/// </summary>
	[ComVisible(true),
	 ClassInterface(ClassInterfaceType.AutoDual),
	 Guid("F9C68922-E4CC-4C35-AADC-A16F64740178"),
	 ProgId("KEd3tievBD.KEd3tiev")]    //ProgID 
	public class KEd3tiev : IKEd3tiev, Midas.IAppServer, IDisposable
	{

		/// <summary>
		/// Channel to the service, replaced by Set_Appserver; it stays null until that first call,
		/// and every forwarded method dereferences it without a check.
		/// </summary>
		private IKEd3tievWCF com;
		/// <summary>
		/// Text reported after the exception type name when a transport failure or timeout is not
		/// retried, e.g. "System.TimeoutException" followed directly by this text in
		/// AS_DataRequest.
		/// </summary>
		private string Message = "El tiempo de inactividad ha sido superado, por favor ingrese nuevamente";

		/// <summary>
		/// Last payload passed to ProgramLogin, replayed by InicializaServer after a dropped
		/// connection.
		/// </summary>
		private object g_data_in;
		/// <summary>
		/// Receive the outputs of a replayed login; g_Txterror becomes the COMException message
		/// when that login returns 1.
		/// </summary>
		private object g_data_out;
		private string g_Txterror;
		/// <summary>
		/// Endpoint last given to Set_Appserver, reused when reconnecting.
		/// </summary>
		private string g_servidor;
		private string g_puerto;




		#region SOAP_ANTIGUO
		#region Constructor
		/// <summary>
		/// Creates no channel; COM activation needs this parameterless constructor, and the caller
		/// then supplies the endpoint through Set_Appserver.
		/// </summary>
		public KEd3tiev()
		{
		}

		/// <summary>
		/// Rebuilds the channel from the stored endpoint and repeats the last login, because the
		/// contract requires a session and a new channel starts a new one. Only a result of 1
		/// throws; ProgramLogin returns 0 after a transport failure or timeout, so control then
		/// returns and the caller's retry runs on the new channel.
		/// </summary>
		private void InicializaServer()
		{
			Set_Appserver(g_servidor, g_puerto);

			if(ProgramLogin(g_data_in, out g_data_out, out g_Txterror) == 1)
			{
				throw new COMException(g_Txterror);
			}
		}
		#endregion



		#region Internal methods

		public void Set_Appserver(string servidor, string puerto)
		{
			g_servidor = servidor;
			g_puerto = puerto;

			// The endpoint values are kept so InicializaServer can open a fresh channel after a
			// dropped connection. The previous channel, often dropped by then, is aborted first.
			if(com != null)
			{
				((IClientChannel)com).Abort();
			}
			com = new ServiceWrapper<IKEd3tievWCF>(servidor, puerto).Channel;
		}


		#endregion
		#endregion

		#region Event Handlers

		private void OnChannelFaulted(object sender, EventArgs e)
		{
		}

		#endregion

		#region IDatosBD Members
		public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
		{
			try
			{
				object objdevolver = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);

				if(objdevolver == null)
				{
					// COM interop marshals DBNull.Value as a null VARIANT, whereas a plain null
					// would arrive as an empty one.
					return DBNull.Value;
				}
				else
				{
					return objdevolver;
				}
			}
			catch(FaultException ex)
			{
				// FaultException derives from CommunicationException, so this handler must stay
				// ahead of the next one or service faults would trigger a reconnect.
				throw (new COMException(ex.Message));
			}
			catch(CommunicationException ex)
			{
				// Reconnect and repeat once; if the repeat throws, that exception leaves this
				// handler as is, because sibling catch clauses do not cover code inside a catch.
				this.InicializaServer();
				object objdevolver = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
				if(objdevolver == null)
				{
					return DBNull.Value;
				}
				else
				{
					return objdevolver;
				}
			}
			catch(TimeoutException ex)
			{
				// TimeoutException is not a CommunicationException, so it needs its own handler to
				// get the same single retry.
				this.InicializaServer();
				object objdevolver = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
				if(objdevolver == null)
				{
					return DBNull.Value;
				}
				else
				{
					return objdevolver;
				}
			}
			catch(Exception ex)
			{
				// Any other failure, including a NullReferenceException when Set_Appserver was
				// never called, reaches COM with the type name prefixed to the message.
				throw (new COMException(ex.GetType().FullName + ex.Message));
			}
		}

		public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object Params, ref object OwnerData)
		{
			object[] Params_aux;

			// The contract needs non-null command text and an object array of parameters. Trace:
			// Params DBNull becomes "" and then {""}; Params 5 becomes {5}; an object[] passes
			// through as it is.
			if(CommandText == null)
			{
				CommandText = "";
			}

			if(Params is System.DBNull)
			{
				// The "" then goes through the else branch and becomes a one-element array.
				Params = "";
			}			
			
			if(Params is object[] && !(Params is System.DBNull))
			{
				Params_aux = (object[])Params;
			}
			else
			{
				Params_aux    = new object[1];
				Params_aux[0] = Params;
			}

			try
			{
				object objdevolver = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref Params_aux, ref OwnerData);
				// The caller's Params always comes back as "", whatever the service wrote into
				// Params_aux.
				Params  = "";
				return objdevolver;			
			}
			catch(FaultException ex)
			{
				throw (new COMException(ex.Message));
			}
			catch(CommunicationException ex)
			{
				this.InicializaServer();
				object objdevolver = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref Params_aux, ref OwnerData);
				Params  = "";
				return objdevolver;
			}
			catch(TimeoutException ex)
			{
				this.InicializaServer();
				object objdevolver = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref Params_aux, ref OwnerData);
				Params  = "";
				return objdevolver;
			}
			catch(Exception ex)
			{
				throw (new COMException(ex.GetType().FullName + ex.Message));
			}
		}

		public object AS_DataRequest(string ProviderName, object Data)
		{
			object[] Data_aux;
			
			if(Data is System.DBNull)
			{
				Data_aux    = new object[1];
				Data_aux[0] = "";
			}
			else
			{
				// This cast sits outside the try, so a Data that is neither DBNull nor an object[]
				// raises InvalidCastException to the caller without COMException wrapping.
				Data_aux = (object[])Data;
			}

			try
			{
				return com.AS_DataRequest(ProviderName, Data_aux);
			}
			catch(FaultException ex)
			{
				throw (new COMException(ex.Message));
			}
			catch(CommunicationException ex)
			{
				// Reconnects and retries only on CommunicationException; a timeout here is
				// reported with the inactivity text rather than retried.
				this.InicializaServer();
				return com.AS_DataRequest(ProviderName, Data_aux);
			}
			catch(TimeoutException ex)
			{
				throw (new COMException(ex.GetType().FullName + this.Message));
			}
			catch(Exception ex)
			{
				throw (new COMException(ex.GetType().FullName + ex.Message));
			}
		}	
		
		public object AS_GetProviderNames()
		{
			try
			{
				return com.AS_GetProviderNames();
			}
			catch(FaultException ex)
			{
				throw (new COMException(ex.Message));
			}
			catch(CommunicationException ex)
			{
				this.InicializaServer();
				// Same policy as AS_DataRequest: one reconnect and retry for transport failures,
				// none for timeouts; AS_GetParams and AS_RowRequest follow it too.
				return com.AS_GetProviderNames();
			}
			catch(TimeoutException ex)
			{
				throw (new COMException(ex.GetType().FullName + this.Message));
			}
			catch(Exception ex)
			{
				throw (new COMException(ex.GetType().FullName + ex.Message));
			}
		}	

		public object AS_GetParams(string ProviderName, ref object OwnerData)
		{
			try
			{
				return com.AS_GetParams(ProviderName, ref OwnerData);
			}
			catch(FaultException ex)
			{
				throw (new COMException(ex.Message));
			}
			catch(CommunicationException ex)
			{
				this.InicializaServer();
				return com.AS_GetParams(ProviderName, ref OwnerData);
			}
			catch(TimeoutException ex)
			{
				throw (new COMException(ex.GetType().FullName + this.Message));
			}
			catch(Exception ex)
			{
				throw (new COMException(ex.GetType().FullName + ex.Message));
			}
		}	
				
		public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
		{
			try
			{
				return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
			}
			catch(FaultException ex)
			{
				throw (new COMException(ex.Message));
			}
			catch(CommunicationException ex)
			{
				this.InicializaServer();
				return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
			}
			catch(TimeoutException ex)
			{
				throw (new COMException(ex.GetType().FullName + this.Message));
			}
			catch(Exception ex)
			{
				throw (new COMException(ex.GetType().FullName + ex.Message));
			}
		}	
		
		public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
		{
			try
			{
				com.AS_Execute(ProviderName, CommandText, ref Params, ref OwnerData);
			}
			catch(FaultException ex)
			{
				throw (new COMException(ex.Message));
			}
			catch(CommunicationException ex)
			{
				// AS_Execute never reconnects; a transport failure reports only its own message,
				// without the type name.
				throw (new COMException(ex.Message));
			}
			catch(TimeoutException ex)
			{
				throw (new COMException(ex.GetType().FullName + this.Message));
			}
			catch(Exception ex)
			{
				throw (new COMException(ex.GetType().FullName + ex.Message));
			}
		}		
		
		#region metodos no transaccionales
		public int ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError)
		{
			try
			{
				// Stored before the call so a later reconnect replays this payload, even if this
				// login fails.
				g_data_in        = p_data_in;

				object[] data2;
				int resultado    = com.ProgramLogin((object[])p_data_in, out data2, out p_txtError);
				p_data_out       = data2;

				return resultado;
			}
			catch(FaultException ex)
			{
				throw (new COMException(ex.Message));
			}
			catch(CommunicationException ex)
			{
				// Transport failures and timeouts are reported through the return value 0 and
				// p_txtError instead of an exception, with p_data_out set to the boxed integer 0.
				p_data_out = 0;
				p_txtError = ex.Message;
				return 0;
			}
			catch(TimeoutException ex)
			{
				p_data_out = 0;
				p_txtError = ex.Message;
				return 0;
			}
			catch(Exception ex)
			{
				throw (new COMException(ex.Message));
			}
		}

		public int Generic(object pDataIN, out object pDataOUT)
		{
			object[] data;

			// DBNull becomes the one-element array {""}; any other non-array input fails the cast
			// outside the try and reaches the caller unwrapped.
			if(pDataIN is System.DBNull)
			{
				data    = new object[1];
				data[0] = "";
			}
			else
			{
				data = (object[])pDataIN;
			}

			try
			{
				object[] data2;
				int resultado = com.Generic(data, out data2);
				pDataOUT      = data2;

				return resultado;
			}
			catch(FaultException ex)
			{
				throw (new COMException(ex.Message));
			}
			catch(CommunicationException ex)
			{
				// No reconnect here: both transport failure and timeout produce the type name
				// followed by the inactivity text.
				throw (new COMException(ex.GetType().FullName + this.Message));
			}
			catch(TimeoutException ex)
			{
				throw (new COMException(ex.GetType().FullName + this.Message));
			}
			catch(Exception ex)
			{
				throw (new COMException(ex.GetType().FullName + ex.Message));
			}
		}

		public DateTime BuscarFechaServidor()
		{
			try
			{
				return com.BuscarFechaServidor();
			}
			catch(FaultException ex)
			{
				throw (new COMException(ex.Message));
			}
			catch(CommunicationException ex)
			{
				// These methods separate the type name and the text with two spaces, unlike the
				// AS_* methods.
				throw (new COMException(ex.GetType().FullName + "  " + this.Message));
			}
			catch(TimeoutException ex)
			{
				throw (new COMException(ex.GetType().FullName + "  " + this.Message));
			}
			catch(Exception ex)
			{
				throw (new COMException(ex.GetType().FullName + "  " + ex.Message));
			}
		}

		public void ActualizarSalidas(string pStCodProg)
		{
			try
			{
				com.ActualizarSalidas(pStCodProg);
			}
			catch(FaultException ex)
			{
				throw (new COMException(ex.Message));
			}
			catch(CommunicationException ex)
			{
				throw (new COMException(ex.GetType().FullName + "  " + this.Message));
			}
			catch(TimeoutException ex)
			{
				throw (new COMException(ex.GetType().FullName + "  " + this.Message));
			}
			catch(Exception ex)
			{
				throw (new COMException(ex.GetType().FullName + "  " + ex.Message));
			}
		}

		public void BuscarPathProgramaArreglo(object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object pDataOUT)
		{
			try
			{
				object[] data;
				// pArrPrograma must be an object[]; the cast is inside the try, so a wrong type
				// becomes a COMException through the last handler.
				com.BuscarPathProgramaArreglo((object[])pArrPrograma, pStParams, pStTipUsua, pStCodUsua, out data);
				pDataOUT = data;
			}
			catch(FaultException ex)
			{
				throw (new COMException(ex.Message));
			}
			catch(CommunicationException ex)
			{
				throw (new COMException(ex.GetType().FullName + "  " + this.Message));
			}
			catch(TimeoutException ex)
			{
				throw (new COMException(ex.GetType().FullName + "  " + this.Message));
			}
			catch(Exception ex)
			{
				throw (new COMException(ex.GetType().FullName + "  " + ex.Message));
			}
		}

		public int GenerarRMT(object pDataIN)
		{
			try
			{
				return com.GenerarRMT((object[])pDataIN);
			}
			catch(FaultException ex)
			{
				throw (new COMException(ex.Message));
			}
			catch(CommunicationException ex)
			{
				throw (new COMException(ex.GetType().FullName + "  " + this.Message));
			}
			catch(TimeoutException ex)
			{
				throw (new COMException(ex.GetType().FullName + "  " + this.Message));
			}
			catch(Exception ex)
			{
				throw (new COMException(ex.GetType().FullName + "  " + ex.Message));
			}
		}

		public void AsignaEmpresa(object pDataIN)
		{
			try
			{
				com.AsignaEmpresa((object[])pDataIN);
			}
			catch(FaultException ex)
			{
				throw (new COMException(ex.Message));
			}
			catch(CommunicationException ex)
			{
				throw (new COMException(ex.GetType().FullName + "  " + this.Message));
			}
			catch(TimeoutException ex)
			{
				throw (new COMException(ex.GetType().FullName + "  " + this.Message));
			}
			catch(Exception ex)
			{
				throw (new COMException(ex.GetType().FullName + "  " + ex.Message));
			}
		}

		public int EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError)
		{
			try
			{
				object[] data2;
				int resultado = com.EjecutarSQL((object[])pDataIN, out data2, out pStError);
				pDataOUT      = data2;

				return resultado;
			}
			catch(FaultException ex)
			{
				throw (new COMException(ex.Message));
			}
			catch(CommunicationException ex)
			{
				// Same single reconnect and retry as AS_ApplyUpdates; pDataIN is cast again for
				// the repeated call.
				this.InicializaServer();
				object[] data2_aux;
				int resultado_aux = com.EjecutarSQL((object[])pDataIN, out data2_aux, out pStError);
				pDataOUT          = data2_aux;

				return resultado_aux;

			}
			catch(TimeoutException ex)
			{
				this.InicializaServer();
				object[] data2_aux;
				int resultado_aux = com.EjecutarSQL((object[])pDataIN, out data2_aux, out pStError);
				pDataOUT          = data2_aux;

				return resultado_aux;
			}
			catch(Exception ex)
			{
				throw (new COMException(ex.GetType().FullName + "  " + ex.Message));
			}
		}
		#endregion
		#endregion

		#region IDisposable Members

		public void Dispose()
		{
			// Nothing happens when Set_Appserver was never called.
			if (this.com != null)
			{
				// Close on a faulted WCF channel throws, so a faulted channel is aborted instead;
				// otherwise Close lets the session end gracefully.
				if (((IClientChannel)this.com).State == CommunicationState.Faulted)
				{
					((IClientChannel)this.com).Abort();
				}
				else
				{
					((IClientChannel)this.com).Close();
				}
			}
		}



		#endregion
	}
	#endregion
}
