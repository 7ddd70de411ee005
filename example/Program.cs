/*
 * Command-line client that signs in to the application server at HOST:PORT with USER and PASSWORD.
 * It stores two rows under the provider "Ejemplo", then reads that provider's rows and prints them
 * with the server's date, stopping early if the login is refused.
 */
using System;
using KEd3tievBD;

namespace Example
{
	// Hace lo que hace un cliente COM de la biblioteca: ejemplo HOST PUERTO USUARIO CLAVE
	public static class Program
	{
		public static void Main(string[] args)
		{
			KEd3tiev servidor = new KEd3tiev();
			servidor.Set_Appserver(args[0], args[1]);

			object datos;
			string error;
			// A nonzero result means the login was refused; error then holds the reason and no
			// other call is made.
			if(servidor.ProgramLogin(new object[] { args[2], args[3] }, out datos, out error) != 0)
			{
				Console.WriteLine("Ingreso rechazado: " + error);
				return;
			}

			int errores, registros;
			object owner = null, parametros = DBNull.Value;
			servidor.AS_ApplyUpdates("Ejemplo", new object[] { "fila 1", "fila 2" }, 0, out errores, ref owner);
			// A count of -1 asks for every row, as the tests check against the in-process server.
			object[] filas = (object[])servidor.AS_GetRecords("Ejemplo", -1, out registros, 0, "", ref parametros, ref owner);

			foreach(object fila in filas)
			{
				Console.WriteLine(fila);
			}
			Console.WriteLine("Fecha del servidor: " + servidor.BuscarFechaServidor());
			servidor.Dispose();
		}
	}
}
