// Stand-in for the application server, not the real one: each reply is worked out from the call's
// inputs, and the records are text kept in memory.
using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;
using AppServerBridge.ServiceReference;

namespace AppServer
{
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.PerSession, IncludeExceptionDetailInFaults = true)]
    public class KNmFirplWCF : IKNmFirplWCF
    {
        // Provider name -> records, shared by every session.
        static readonly Dictionary<string, List<string>> registros = new Dictionary<string, List<string>>();

        string usuario;

        static string Texto(object valor)
        {
            object[] arreglo = valor as object[];
            return arreglo == null ? Convert.ToString(valor) : "{" + string.Join(",", arreglo.Select(Texto)) + "}";
        }

        void Llamada(string operacion, params object[] entradas)
        {
            Console.WriteLine(operacion + "(" + string.Join(", ", entradas.Select(Texto)) + ")");
            if (usuario == null)
            {
                throw new FaultException("Sesión no iniciada");
            }
        }

        // Reading a provider that holds nothing does not create it.
        static List<string> Proveedor(string nombre)
        {
            List<string> lista;
            return registros.TryGetValue(nombre, out lista) ? lista : new List<string>();
        }

        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            Llamada("AS_ApplyUpdates", ProviderName, Delta, MaxErrors);
            lock (registros)
            {
                if (!registros.ContainsKey(ProviderName))
                {
                    registros[ProviderName] = new List<string>();
                }
                registros[ProviderName].Add(Texto(Delta));
            }
            ErrorCount = 0;
            return null;
        }

        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object[] Params, ref object OwnerData)
        {
            Llamada("AS_GetRecords", ProviderName, Count, Options, CommandText, Params);
            string filtro = Texto(Params[0]);
            List<string> encontrados;
            lock (registros)
            {
                if (!registros.ContainsKey(ProviderName))
                {
                    throw new FaultException("Proveedor desconocido: " + ProviderName);
                }
                encontrados = registros[ProviderName].Where(r => r.Contains(filtro)).Take(Count >= 0 ? Count : int.MaxValue).ToList();
            }
            RecsOut = encontrados.Count;
            return string.Join("\n", encontrados);
        }

        public object AS_DataRequest(string ProviderName, object[] Data)
        {
            Llamada("AS_DataRequest", ProviderName, Data);
            return string.Join(",", Data.Select(Texto));
        }

        public object AS_GetProviderNames()
        {
            Llamada("AS_GetProviderNames");
            lock (registros)
            {
                return string.Join(",", registros.Where(p => p.Value.Count > 0).Select(p => p.Key));
            }
        }

        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            Llamada("AS_GetParams", ProviderName);
            lock (registros)
            {
                return Proveedor(ProviderName).Count;
            }
        }

        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            Llamada("AS_RowRequest", ProviderName, Row, RequestType);
            lock (registros)
            {
                return Proveedor(ProviderName).FirstOrDefault(r => r.StartsWith(Texto(Row)));
            }
        }

        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            Llamada("AS_Execute", ProviderName, CommandText, Params);
            lock (registros)
            {
                Proveedor(ProviderName).RemoveAll(r => r.Contains(CommandText));
            }
        }

        public int ProgramLogin(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            Console.WriteLine("ProgramLogin(" + Texto(pDataIN) + ")");
            if (pDataIN.Length == 0 || string.IsNullOrWhiteSpace(Texto(pDataIN[0])))
            {
                pDataOUT = new object[0];
                pStError = "Usuario requerido";
                return 1;
            }
            usuario = Texto(pDataIN[0]);
            pDataOUT = new object[] { pDataIN[0] };
            pStError = "";
            return 0;
        }

        public int Generic(object[] pDataIN, out object[] pDataOUT)
        {
            Llamada("Generic", pDataIN);
            pDataOUT = pDataIN;
            return pDataIN.Length;
        }

        public DateTime BuscarFechaServidor()
        {
            Llamada("BuscarFechaServidor");
            return DateTime.Now;
        }

        public void ActualizarSalidas(string pStCodProg)
        {
            Llamada("ActualizarSalidas", pStCodProg);
            if (string.IsNullOrWhiteSpace(pStCodProg))
            {
                throw new FaultException("Programa requerido");
            }
        }

        public void BuscarPathProgramaArreglo(object[] pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object[] pDataOUT)
        {
            Llamada("BuscarPathProgramaArreglo", pArrPrograma, pStParams, pStTipUsua, pStCodUsua);
            pDataOUT = pArrPrograma.Select(p => (object)(pStTipUsua + "/" + pStCodUsua + "/" + Texto(p) + ".exe " + pStParams)).ToArray();
        }

        public int GenerarRMT(object[] pDataIN)
        {
            Llamada("GenerarRMT", pDataIN);
            return pDataIN.Length;
        }

        public void AsignaEmpresa(object[] pDataIN)
        {
            // The console line shows the session's company, in pDataIN[0].
            Llamada("AsignaEmpresa", pDataIN);
        }

        public int EjecutarSQL(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            Llamada("EjecutarSQL", pDataIN);
            if (string.IsNullOrWhiteSpace(Texto(pDataIN[0])))
            {
                pDataOUT = new object[0];
                pStError = "Sentencia SQL vacía";
                return 0;
            }
            pDataOUT = pDataIN;
            pStError = "";
            return 1;
        }
    }
}
