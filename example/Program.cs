// Does the COM client's part: it holds KNmFirpl only through IKNmFirpl and Midas.IAppServer.
// Usage: Example.exe SERVER PORT USER [RECORD...]
using System;
using KNmFirplBD;

namespace Example
{
    public static class Program
    {
        const string Proveedor = "dspClientes";

        public static int Main(string[] args)
        {
            using (KNmFirpl servidor = new KNmFirpl())
            {
                // Both variables refer to the same KNmFirpl object; the Midas view carries the
                // provider calls and the IKNmFirpl view carries the session calls.
                IKNmFirpl firpl = servidor;
                Midas.IAppServer appServer = servidor;

                // The server address has to be set before ProgramLogin, because login and every
                // later call go to it.
                firpl.Set_Appserver(args[0], args[1]);
                object datosLogin;
                string error;
                int retorno = firpl.ProgramLogin(new object[] { args[2] }, out datosLogin, out error);
                Console.WriteLine("ProgramLogin: " + retorno + " " + error);
                // A return of 1 means the login was refused; the reason is already printed from
                // error.
                if (retorno == 1)
                {
                    return 1;
                }

                // ownerData is passed by ref to every provider call, so one object carries across
                // them.
                object ownerData = null;
                int errores;
                for (int i = 3; i < args.Length; i++)
                {
                    appServer.AS_ApplyUpdates(Proveedor, args[i], 0, out errores, ref ownerData);
                }
                // As the tests show, DBNull.Value with a Count of -1 reads every record of the
                // provider.
                object parametros = DBNull.Value;
                int recsOut;
                object registros = appServer.AS_GetRecords(Proveedor, -1, out recsOut, 0, null, ref parametros, ref ownerData);
                Console.WriteLine(registros);
                Console.WriteLine("RecsOut: " + recsOut);

                Console.WriteLine("Fecha del servidor: " + firpl.BuscarFechaServidor());
            }
            return 0;
        }
    }
}
