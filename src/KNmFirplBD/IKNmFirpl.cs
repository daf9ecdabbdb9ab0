/*
 * Declares the COM-visible contract (fixed GUID) that KNmFirpl implements for COM clients.
 * Arguments are typed as object so that COM variants can be passed, and the implementation casts
 * them to the object arrays the WCF contract expects.
 */
using System;
using System.Runtime.InteropServices;

namespace KNmFirplBD
{
    [ComVisible(true)]
    [Guid("4609B7D7-0745-4113-B87A-3A5111F70AF4")]
    public interface IKNmFirpl
    {
         /// <summary>
         /// Must be called before any other member, because it builds the channel the rest of the
         /// calls use.
         /// </summary>
         void Set_Appserver(string server, string port);

        int ProgramLogin(Object p_data_in, out Object p_data_out, out string p_txtError);
 
        int Generic(
            Object pDataIN,
            out Object pDataOUT);

        DateTime BuscarFechaServidor();

        void ActualizarSalidas(string pStCodProg);

        void BuscarPathProgramaArreglo(
            object pArrPrograma,
            string pStParams,
            string pStTipUsua,
            string pStCodUsua,
            out object pDataOUT);

        int GenerarRMT(object pDataIN);

        void AsignaEmpresa(object pDataIN);

        int EjecutarSQL(
            object pDataIN, out object pDataOUT, out String pStError);
    }
}
