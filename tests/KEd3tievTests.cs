/*
 * Tests that drive KEd3tiev as its COM client against the ServidorKEd3tiev host running in this
 * process on a free loopback port. Each test signs in through Conectar before calling anything,
 * because the host rejects calls from a session with no user. Reiniciar closes and reopens the
 * host on the same port, which simulates a dropped connection. The sessions are lost, but the
 * host's static row store survives. Tests share that store, so each one uses its own provider
 * name.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Runtime.InteropServices;
using System.ServiceModel;
using KEd3tievBD;
using KEd3tievServer;
using Xunit;

namespace KEd3tievBD.Tests
{
	// Cada prueba llama a KEd3tiev como su cliente COM, contra el servidor stand-in alojado en este proceso.
	public class KEd3tievTests
	{
		/// <summary>
		/// Static initializers run in textual order, so Puerto is set before host uses it on the
		/// next line.
		/// </summary>
		private static readonly int Puerto = PuertoLibre();
		private static ServiceHost host = ServidorKEd3tiev.Abrir(Puerto);
		private const string Inactividad = "El tiempo de inactividad ha sido superado, por favor ingrese nuevamente";

		/// <summary>
		/// Binding port 0 lets the operating system pick a free port, and stopping the listener
		/// leaves that port for the host to open.
		/// </summary>
		private static int PuertoLibre()
		{
			TcpListener escucha = new TcpListener(IPAddress.Loopback, 0);
			escucha.Start();
			int puerto = ((IPEndPoint)escucha.LocalEndpoint).Port;
			escucha.Stop();
			return puerto;
		}

		/// <summary>
		/// Besides a result of 0, it checks that the login output echoes the user inside an array,
		/// for example { "ana" } for "ana".
		/// </summary>
		private static KEd3tiev Conectar(string usuario)
		{
			KEd3tiev servidor = new KEd3tiev();
			servidor.Set_Appserver("localhost", Puerto.ToString());
			object datos;
			string error;
			Assert.Equal(0, servidor.ProgramLogin(new object[] { usuario, "clave" }, out datos, out error));
			Assert.Equal(new object[] { usuario }, datos);
			return servidor;
		}

		/// <summary>
		/// The new host starts with no open sessions, so the client's next call meets a server that
		/// no longer knows its user.
		/// </summary>
		private static void Reiniciar()
		{
			host.Close();
			host = ServidorKEd3tiev.Abrir(Puerto);
		}

		/// <summary>
		/// parametros goes by ref so that callers can inspect what comes back. The count returned
		/// in registros must equal the length of the returned array.
		/// </summary>
		private static object Filas(KEd3tiev servidor, string proveedor, int cantidad, ref object parametros)
		{
			int registros;
			object owner = null;
			object filas = servidor.AS_GetRecords(proveedor, cantidad, out registros, 0, null, ref parametros, ref owner);
			Assert.Equal(((object[])filas).Length, registros);
			return filas;
		}

		[Fact]
		public void ProgramLogin_ingresa_rechaza_y_exige_arreglo()
		{
			KEd3tiev servidor = Conectar("ana");
			object datos;
			string error;
			Assert.Equal(1, servidor.ProgramLogin(new object[] { "", "clave" }, out datos, out error));
			Assert.Equal("Usuario no valido: el usuario esta vacio", error);
			// Passing a bare string instead of an object[] must fail on the client side as a
			// COMException.
			Assert.Throws<COMException>(() => servidor.ProgramLogin("ana", out datos, out error));
		}

		[Fact]
		public void AS_ApplyUpdates_guarda_y_devuelve_DBNull()
		{
			KEd3tiev servidor = Conectar("ana");
			int errores;
			object owner = null, parametros = new object[] { 1 };
			// The host returns null, and the client is expected to hand it on as DBNull.Value.
			Assert.Equal(DBNull.Value, servidor.AS_ApplyUpdates("Guardar", new object[] { "a", 2 }, 0, out errores, ref owner));
			Assert.Equal(0, errores);
			Assert.Equal(new object[] { "a", 2 }, Filas(servidor, "Guardar", -1, ref parametros));
		}

		[Fact]
		public void AS_GetRecords_y_AS_RowRequest_leen_filas()
		{
			KEd3tiev servidor = Conectar("ana");
			int errores;
			object owner = null, parametros = 7;
			servidor.AS_ApplyUpdates("Leer", new object[] { "x", "y", "z" }, 0, out errores, ref owner);
			Assert.Equal(new object[] { "x", "y" }, Filas(servidor, "Leer", 2, ref parametros));
			// The non-array value 7 sent as parametros comes back as the empty string.
			Assert.Equal("", parametros);
			parametros = DBNull.Value;
			Assert.Equal(new object[] { "x", "y", "z" }, Filas(servidor, "Leer", -1, ref parametros));
			Assert.Equal("z", servidor.AS_RowRequest("Leer", 2, 0, ref owner));
		}

		[Fact]
		public void AS_GetProviderNames_lista_los_proveedores()
		{
			KEd3tiev servidor = Conectar("ana");
			int errores;
			object owner = null;
			servidor.AS_ApplyUpdates("Nombres", new object[] { 1 }, 0, out errores, ref owner);
			// Contains, not Equal, because the shared static store also holds the providers of
			// other tests.
			Assert.Contains("Nombres", (object[])servidor.AS_GetProviderNames());
		}

		[Fact]
		public void AS_Execute_guarda_los_parametros_que_lee_AS_GetParams()
		{
			KEd3tiev servidor = Conectar("ana");
			object owner = null, parametros = new object[] { "p", 3 };
			servidor.AS_Execute("Ejecutar", "update", ref parametros, ref owner);
			Assert.Equal(new object[] { "p", 3 }, servidor.AS_GetParams("Ejecutar", ref owner));
		}

		[Fact]
		public void AS_DataRequest_envia_los_datos()
		{
			KEd3tiev servidor = Conectar("ana");
			Assert.Equal(new object[] { "d", 4 }, servidor.AS_DataRequest("Datos", new object[] { "d", 4 }));
			// A DBNull sent as data arrives as an array holding one empty string. Generic below
			// does the same, so its count is 1.
			Assert.Equal(new object[] { "" }, servidor.AS_DataRequest("Datos", DBNull.Value));
		}

		[Fact]
		public void Generic_envia_los_datos()
		{
			KEd3tiev servidor = Conectar("ana");
			object datos;
			Assert.Equal(2, servidor.Generic(new object[] { "g", 5 }, out datos));
			Assert.Equal(new object[] { "g", 5 }, datos);
			Assert.Equal(1, servidor.Generic(DBNull.Value, out datos));
			Assert.Equal(new object[] { "" }, datos);
		}

		[Fact]
		public void BuscarFechaServidor_da_la_fecha_del_servidor()
		{
			// A one-minute margin on each side absorbs the time taken by the login and the call.
			Assert.InRange(Conectar("ana").BuscarFechaServidor(), DateTime.Now.AddMinutes(-1), DateTime.Now.AddMinutes(1));
		}

		[Fact]
		public void ActualizarSalidas_registra_la_salida()
		{
			// The host writes to this process's console, so output is captured here and restored
			// in finally even if the call throws.
			TextWriter consola = Console.Out;
			StringWriter salida = new StringWriter();
			Console.SetOut(salida);
			try
			{
				Conectar("luis").ActualizarSalidas("PRG7");
			}
			finally
			{
				Console.SetOut(consola);
			}
			Assert.Contains("Salida del programa PRG7 del usuario luis", salida.ToString());
		}

		[Fact]
		public void AsignaEmpresa_fija_la_empresa_de_BuscarPathProgramaArreglo()
		{
			KEd3tiev servidor = Conectar("ana");
			object rutas;
			// The company must be set first, because each path is the company, a slash and the
			// code: "E1" and "P1" give "E1/P1".
			servidor.AsignaEmpresa(new object[] { "E1" });
			servidor.BuscarPathProgramaArreglo(new object[] { "P1", "P2" }, "", "", "ana", out rutas);
			Assert.Equal(new object[] { "E1/P1", "E1/P2" }, rutas);
		}

		[Fact]
		public void GenerarRMT_envia_los_datos()
		{
			Assert.Equal(3, Conectar("ana").GenerarRMT(new object[] { 1, 2, 3 }));
		}

		[Fact]
		public void EjecutarSQL_envia_texto_y_valores()
		{
			KEd3tiev servidor = Conectar("ana");
			object datos;
			string error;
			// The host drops the SQL text and returns the remaining values, so { "select @a", 8 }
			// yields { 8 }.
			Assert.Equal(0, servidor.EjecutarSQL(new object[] { "select @a", 8 }, out datos, out error));
			Assert.Equal(new object[] { 8 }, datos);
			Assert.Equal(1, servidor.EjecutarSQL(new object[] { "" }, out datos, out error));
			Assert.Equal("El texto SQL esta vacio", error);
		}

		[Fact]
		public void Un_fallo_del_servidor_llega_como_COMException()
		{
			object parametros = DBNull.Value;
			// The text of the host's FaultException must reach the caller as the COMException
			// message.
			COMException ex = Assert.Throws<COMException>(() => Filas(Conectar("ana"), "NoExiste", -1, ref parametros));
			Assert.Equal("No existe el proveedor NoExiste", ex.Message);
		}

		[Fact]
		public void Tras_una_conexion_caida_reconecta_o_avisa()
		{
			KEd3tiev servidor = Conectar("ana");
			int errores;
			object owner = null, parametros = DBNull.Value, datos;
			string error;
			servidor.AS_ApplyUpdates("Reconectar", new object[] { "r" }, 0, out errores, ref owner);
			// The private field "com" is read by reflection to keep hold of the channel in use
			// before the restart.
			ICommunicationObject anterior = (ICommunicationObject)typeof(KEd3tiev).GetField("com", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(servidor);

			// After the first two restarts the calls must succeed, and the old channel must end up
			// Closed. After the third restart, Generic must fail with a message ending in
			// Inactividad, and a later call must fail too.
			Reiniciar();
			Assert.Equal(new object[] { "r" }, Filas(servidor, "Reconectar", -1, ref parametros));
			Assert.Equal(CommunicationState.Closed, anterior.State);
			Reiniciar();
			Assert.Equal(0, servidor.EjecutarSQL(new object[] { "select @a", 9 }, out datos, out error));
			Assert.Equal(new object[] { 9 }, datos);

			Reiniciar();
			Assert.EndsWith(Inactividad, Assert.Throws<COMException>(() => servidor.Generic(new object[] { 1 }, out datos)).Message);
			Assert.Throws<COMException>(() => servidor.AS_Execute("Reconectar", "", ref parametros, ref owner));

			// A fresh client whose last login was refused for an empty user must, after a restart,
			// fail with exactly that refusal text.
			servidor = Conectar("ana");
			servidor.ProgramLogin(new object[] { "", "clave" }, out datos, out error);
			Reiniciar();
			Assert.Equal(error, Assert.Throws<COMException>(() => Filas(servidor, "Reconectar", -1, ref parametros)).Message);
		}

		[Fact]
		public void Dispose_cierra_el_canal()
		{
			KEd3tiev servidor = Conectar("ana");
			servidor.Dispose();
			// Once disposed, the client must turn any further call into a COMException.
			Assert.Throws<COMException>(() => servidor.GenerarRMT(new object[] { 1 }));

			servidor = Conectar("ana");
			// Here the first call after a restart is expected to throw, and Dispose must still
			// complete afterwards.
			Reiniciar();
			object datos;
			Assert.Throws<COMException>(() => servidor.Generic(new object[] { 1 }, out datos));
			servidor.Dispose();
		}
	}
}
