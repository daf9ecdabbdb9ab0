/*
 * Exposes a COM-visible object that forwards each call, both the provider-style AS_ methods and
 * the login and utility methods, to the WCF session channel held in com. Set_Appserver must run
 * first to build that channel, and ProgramLogin should follow so that its payload is stored for
 * reconnection. Variant arguments arrive as object and are cast or wrapped into object arrays
 * before each call. Most failures surface as COMException, while ProgramLogin reports connection
 * and timeout failures through its return value instead. Several methods answer a
 * CommunicationException by calling InicializaServer, which rebuilds the channel, logs in again
 * with the stored payload, and repeats the call once.
 */
using System;
using System.Runtime.InteropServices;
using System.ServiceModel;



namespace KNmFirplBD
{
    [System.Runtime.InteropServices.ComVisible(true)]
    [System.Runtime.InteropServices.ClassInterface(ClassInterfaceType.AutoDual)]
    [Guid("6FE9F42C-38E8-4F91-B08C-4D5F6427ECED")]
    [ProgId("KNmFirplBD.KNmFirpl")]
    public class KNmFirpl : IKNmFirpl, Midas.IAppServer, IDisposable
    {
        /// <summary>
        /// The session channel shared by every call. It is null until Set_Appserver runs, so a call
        /// made earlier throws NullReferenceException inside its try, and the general catch turns
        /// that into a COMException.
        /// </summary>
        AppServerBridge.ServiceReference.IKNmFirplWCF com;
        
        /// <summary>
        /// Fixed text appended to the exception type name for timeouts and, in several methods, for
        /// communication failures, in place of the exception's own message.
        /// </summary>
        string Message = "El tiempo de inactividad ha sido superado, por favor ingrese nuevamente";

        /// <summary>
        /// Login payload from the latest ProgramLogin, replayed by InicializaServer after a dropped
        /// connection.
        /// </summary>
        private Object g_data_in;
        /// <summary>
        /// Output of the replayed login. InicializaServer checks it for the boxed 0 that
        /// ProgramLogin uses to signal a failed connection.
        /// </summary>
        private Object g_data_out;
        /// <summary>
        /// Error text from the replayed login, used as the COMException message when reconnection
        /// fails.
        /// </summary>
        private string g_Txterror;
        /// <summary>
        /// The server and port last given to Set_Appserver, reused by InicializaServer to rebuild
        /// the channel.
        /// </summary>
        private string g_server;
        private string g_port;

        /// <summary>
        /// Failures are mapped to COMException for the COM client. Communication failures are
        /// retried once after reconnecting, and the retry's own exceptions are not caught here. A
        /// timeout is not retried, because the server may already have applied the delta.
        /// </summary>
        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            try
            {
                object objeto = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                // A null result is returned as DBNull.Value, which COM interop marshals as a null
                // variant instead of an empty one.
                if (objeto == null)
                {
                    return DBNull.Value;
                }
                else
                {
                    return objeto;
                }
            }
            catch (FaultException ex)
            {
                // A server fault keeps only its message. FaultException derives from
                // CommunicationException, so this handler has to stay ahead of the next one, or
                // faults would trigger a reconnect and a retry.
                throw new COMException(ex.Message);
            }
            catch (CommunicationException)
            {
                // InicializaServer can itself throw a COMException. Because that happens inside a
                // catch block, the sibling handlers do not catch it, and it reaches the caller as
                // is.
                InicializaServer();
                object objeto = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                if (objeto == null)
                {
                    return DBNull.Value;
                }
                else
                {
                    return objeto;
                }
            }
            catch (TimeoutException e)
            {
                throw new COMException(e.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object Params, ref object OwnerData)
        {
            // A null command text is sent as an empty string.
            if (CommandText == null)
            {
                CommandText = "";
            }
            // DBNull is replaced by an empty string so that the wrapping below still sends a
            // one-element array. For example, DBNull yields {""} and a scalar such as 5 yields
            // {5}.
            if (Params is DBNull)
            {
                Params = "";
            }

            object[] lDataIN;
            if (Params is object[])
            {
                // An array from the caller is passed through unchanged.
                lDataIN = ((Object[])Params);    
            }
            else
            {
                lDataIN = new object[1];
                lDataIN[0] = Params;
            }
                        
            try
            {
                object objeto = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref lDataIN, ref OwnerData);                                 
                // On return, the caller's Params is always replaced with an empty string. Whatever
                // the service wrote back into lDataIN is not copied to it.
                Params = "";
                return objeto;
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                object objeto = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref lDataIN, ref OwnerData);
                Params = "";
                return objeto;
            }
            catch (TimeoutException)
            {
                // Here a timeout is also answered with a reconnect and a single retry, the same
                // way as a communication failure.
                InicializaServer();
                object objeto = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref lDataIN, ref OwnerData);
                Params = "";
                return objeto;
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        public object AS_DataRequest(string ProviderName, object Data)
        {
            object[] lDataIN;
            // Any value other than DBNull is cast to object[]. A scalar makes the cast throw
            // InvalidCastException before the try, so it reaches the caller without a COMException
            // wrapper. DBNull is sent as {""}.
            if (!(Data is DBNull))
            {
                lDataIN = ((Object[])Data);    
            }
            else
            {
                lDataIN = new object[1];
                lDataIN[0] = "";
            }
            
            try
            {
                return com.AS_DataRequest(ProviderName, lDataIN);
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                // The repeated call sends the same array, and any failure it raises escapes
                // uncaught.
                return com.AS_DataRequest(ProviderName, lDataIN);
            }
            catch (TimeoutException e)
            {
                throw new COMException(e.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        public object AS_GetProviderNames()
        {
            try
            {
                return com.AS_GetProviderNames();
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException)
            {
                // A reconnect and a single retry cover only communication failures. A timeout goes
                // to the next handler and is reported with the Message text.
                InicializaServer();
                return com.AS_GetProviderNames();
            }
            catch (TimeoutException e)
            {
                throw new COMException(e.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            try
            {
                
                // OwnerData is passed by reference, so a value the service sends back replaces the
                // caller's value.
                return com.AS_GetParams(ProviderName, ref OwnerData);
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                return com.AS_GetParams(ProviderName, ref OwnerData);
            }
            catch (TimeoutException e)
            {
                throw new COMException(e.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            try
            {
                
                return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                // The retry resends Row and OwnerData as they stood after the failed attempt, over
                // the new session.
                return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (TimeoutException e)
            {
                throw new COMException(e.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            try
            {  
                com.AS_Execute(ProviderName, CommandText, ref Params, ref OwnerData);
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }

            catch (CommunicationException e)
            {
                // A communication failure is not retried here. It is reported with its own
                // message, unlike the reconnecting AS_ methods.
                throw new COMException(e.Message);
            }
            catch (TimeoutException e)
            {
                throw new COMException(e.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        public int ProgramLogin(Object p_data_in, out Object p_data_out, out string p_txtError)
        {
            try
            {
                this.g_data_in = p_data_in;  // Para reconectar
                // A non-array payload throws InvalidCastException, which the last catch reports
                // with its message only.
                Object[] lDataIN = (Object[])p_data_in;
                object[] lDataOUT;
                int lRetorno = com.ProgramLogin(lDataIN, out lDataOUT, out p_txtError);

                p_data_out = lDataOUT;
                return lRetorno;
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException e)
            {
                // Connection and timeout failures return 0 with the error text instead of
                // throwing. The boxed 0 in p_data_out is what InicializaServer tests to detect
                // this case.
                p_data_out = 0;
                p_txtError = e.Message;
                return 0;
            }
            catch (TimeoutException e)
            {
                p_data_out = 0;
                p_txtError = e.Message;
                return 0;
            }
            catch (Exception ex)
            {
                throw new COMException(ex.Message);
            }
        }

        public int Generic(object pDataIN, out object pDataOUT)
        {
            object[] lDataIN;
            // DBNull is sent as {""}. Any other value must be an object[]; the cast runs outside
            // the try, so a bad value is not wrapped in a COMException.
            if ((pDataIN is DBNull))
            {
                lDataIN = new object[1];
                lDataIN[0] = "";  
            }
            else
            {
                lDataIN = ((Object[])pDataIN);    
            }
            
            try
            {
                object[] lDataOUT;
                int lRetorno = com.Generic(lDataIN, out lDataOUT);
                pDataOUT = lDataOUT;
                return lRetorno;
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException e)
            {
                // There is no reconnect here. Both connection and timeout failures report the
                // exception type name followed by Message.
                throw new COMException(e.GetType().FullName + Message);
            }
            catch (TimeoutException e)
            {
                throw new COMException(e.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        public DateTime BuscarFechaServidor()
        {
            try
            {
                return com.BuscarFechaServidor();
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException e)
            {
                // These utility methods put two spaces between the exception type name and the
                // text, and none of them retries.
                throw new COMException(e.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException e)
            {
                throw new COMException(e.GetType().FullName + "  " + Message); 
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        public void ActualizarSalidas(string pStCodProg)
        {
            try
            {
                com.ActualizarSalidas(pStCodProg);
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException e)
            {
                throw new COMException(e.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException e)
            {
                throw new COMException(e.GetType().FullName + "  " + Message); 
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        public void BuscarPathProgramaArreglo(object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object pDataOUT)
        {
            try
            {
                // The cast is inside the try, so a non-array argument becomes a COMException
                // carrying the InvalidCastException type name and message.
                object[] lArrPrograma = (Object[])pArrPrograma;

                object[] lDataOut;
                com.BuscarPathProgramaArreglo(lArrPrograma, pStParams, pStTipUsua, pStCodUsua, out lDataOut);
                // The service's output array is handed back to the COM caller as a single object.
                pDataOUT = lDataOut;
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException e)
            {
                throw new COMException(e.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException e)
            {
                throw new COMException(e.GetType().FullName + "  " + Message); 
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        public int GenerarRMT(object pDataIN)
        {
            try
            {
                // As in AsignaEmpresa, the payload must be an object[], and a failed cast is
                // reported through the general handler.
                object[] lDataIN = (Object[])pDataIN;
                
                return com.GenerarRMT(lDataIN);
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException e)
            {
                throw new COMException(e.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException e)
            {
                throw new COMException(e.GetType().FullName + "  " + Message); 
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        public void AsignaEmpresa(object pDataIN)
        {
            try
            {
                object[] lDataIN = (Object[])pDataIN;

                com.AsignaEmpresa(lDataIN);
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException e)
            {
                throw new COMException(e.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException e)
            {
                throw new COMException(e.GetType().FullName + "  " + Message); 
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        /// <summary>
        /// The retry path casts pDataIN again, because the locals from the try block are out of
        /// scope in the catch blocks. A timeout is not retried, because the statement may already
        /// have run.
        /// </summary>
        public int EjecutarSQL(object pDataIN, out object pDataOUT, out String pStError)
        {
            try
            {
                // The cast is inside the try, so a non-array argument is reported through the last
                // handler.
                object[] lDataIN = (Object[])pDataIN;

                object[] lDataOut;
                int lRetorno;
                lRetorno = com.EjecutarSQL(lDataIN, out lDataOut, out pStError);
                pDataOUT = lDataOut;

                return lRetorno;
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException)
            {
                // If reconnection succeeds, the same statement payload is sent a second time. If
                // reconnection fails, the COMException from InicializaServer escapes this method.
                InicializaServer();

                object[] lDataIN = (Object[])pDataIN;
                object[] lDataOut;
                int lRetorno = com.EjecutarSQL(lDataIN, out lDataOut, out pStError);
                pDataOUT = lDataOut;

                return lRetorno;

            }
            catch (TimeoutException e)
            {
                throw new COMException(e.GetType().FullName + "  " + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        /// <summary>
        /// Leaves com null. The COM client must call Set_Appserver, then ProgramLogin, before other
        /// calls or before any reconnect can work.
        /// </summary>
        public KNmFirpl()
        {
            
        }
        /// <summary>
        /// Rebuilds the channel from the stored values and logs in with the stored payload. A
        /// return code of 1 is treated as a failed login and its error text is thrown, and so is a
        /// failure to connect, which ProgramLogin returns as 0 with a boxed 0 for the data.
        /// </summary>
        private void InicializaServer()
        {
            // Relies on g_server, g_port and g_data_in stored by earlier Set_Appserver and
            // ProgramLogin calls. Without them, nulls are passed on as they are.
            Set_Appserver(this.g_server, this.g_port);
            // For example, if the server refuses the connection again, ProgramLogin returns 0 and
            // sets g_data_out to a boxed 0. The is int test then throws with that connection error
            // text.
            if (ProgramLogin(g_data_in, out g_data_out, out g_Txterror) == 1 || g_data_out is int)
            {
                throw new COMException(g_Txterror);
            }
        }
        /// <summary>
        /// The previous channel is aborted, not closed, because it may have lost its session.
        /// </summary>
        public void Set_Appserver(string server, string port)
        {
            // The endpoint is stored before the channel is built, so that InicializaServer can
            // rebuild the channel with the same values.
            g_server = server;
            g_port = port;
            if (com != null)
            {
                ((IClientChannel)com).Abort();
            }
            com = new KactusDiscovery.ServiceWrapper<AppServerBridge.ServiceReference.IKNmFirplWCF>(server, port).Channel;
        }

        public void Dispose()
        {
            if (com != null)
            {
                // A faulted WCF channel is aborted because calling Close on it throws. A healthy
                // channel is closed gracefully, which ends the session the contract requires.
                // Either way, com keeps its reference.
                if (((IClientChannel)com).State == CommunicationState.Faulted)
                {
                    ((IClientChannel)com).Abort();
                }
                else
                {
                    ((IClientChannel)com).Close();
                }
            }
        }
    }
}
