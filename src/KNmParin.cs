/*
 * Exposes a COM class that passes calls from COM clients to a session-based WCF service. It
 * implements both the Midas.IAppServer provider calls and the IKNmParin calls by forwarding each
 * one to the channel held in com. Set_Appserver builds that channel and saves its two arguments,
 * and ProgramLogin saves its input, so callers run them in that order before anything else. On a
 * CommunicationException, and in a few methods also on a TimeoutException, InicializaServer
 * repeats both steps on a new channel and the call is sent once more. Other failures inside the
 * forwarding calls are mostly rethrown as COMException, while ProgramLogin reports connection
 * failures through its return value and error text.
 */
using System;
using System.Runtime.InteropServices;
using System.ServiceModel;
using KactusDiscovery;
using KNmParinBD.ServiceReference;

namespace KNmParinBD
{
    /// <summary>
    /// AutoDual exposes the class's own members to COM through a dual interface alongside
    /// IKNmParin, and the ProgId lets late-bound clients create the class by name.
    /// </summary>
    [ComVisible(true)]
    [ClassInterface(ClassInterfaceType.AutoDual)]
    [Guid("F95157C5-4F80-438C-852B-F777A8751F39")]
    [ProgId("KNmParinBD.KNmParin")]
    public class KNmParin : IKNmParin, Midas.IAppServer, IDisposable
    {
        /// <summary>
        /// Session channel created by Set_Appserver. It is replaced, and the old one aborted, on
        /// every reconnect, so the service session restarts with it.
        /// </summary>
        IKNmParinWCF com;
        /// <summary>
        /// Text that follows the exception type name, in place of the exception's own message, when
        /// a failure is not retried: a timeout in most methods, and also a communication failure in
        /// some.
        /// </summary>
        String Message = "El tiempo de inactividad ha sido superado, por favor ingrese nuevamente";


        /// <summary>
        /// Rebuilds the channel from the values saved by Set_Appserver and logs in again with the
        /// input saved by the last ProgramLogin, because a new channel starts a new service
        /// session. A login result of 1 throws with the service's error text. ProgramLogin returns
        /// 0 on a communication or timeout failure, so such a failure here does not throw, and the
        /// caller goes on to its retry on the new channel.
        /// </summary>
        private void InicializaServer()
        {
            Set_Appserver(g_valueA, g_valueB);
            if (ProgramLogin(g_data_in, out g_data_out, out g_Txterror) == 1)
            {
                throw new COMException(g_Txterror);
            }
        }

        #region Implementation of Midas.IAppServer

        /// <summary>
        /// State that InicializaServer replays: ProgramLogin sets g_data_in, and Set_Appserver sets
        /// g_valueA and g_valueB. g_data_out and g_Txterror only receive the outputs of the
        /// replayed login.
        /// </summary>
        private object g_data_in, g_data_out;
        private string g_Txterror;
        private string g_valueA;
        private string g_valueB;
        /// <summary>
        /// A null result from the service is returned as DBNull.Value rather than null. Both
        /// communication failures and timeouts lead to one reconnect and one retry.
        /// </summary>
        public object AS_ApplyUpdates(String ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            // FaultException is caught before CommunicationException because it derives from it.
            // If the two handlers were swapped, service faults would trigger reconnects instead of
            // reaching the client.
            try
            {
                object o = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                if (o == null)
                    return DBNull.Value;
                return o;
            }
            catch (FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (CommunicationException e)
            {
                // Reconnects and retries once. An exception thrown by the retry leaves this
                // handler, so the handlers below do not catch it and it reaches the caller
                // unwrapped.
                InicializaServer();
                object o = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                if (o == null)
                    return DBNull.Value;
                return o;
            }
            catch (TimeoutException e)
            {
                InicializaServer();
                object o = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                if (o == null)
                    return DBNull.Value;
                return o;
            }
            catch (Exception e)
            {
                // The exception type's full name is put directly before its message, with no
                // separator, so the client can still see what kind of failure it was.
                throw new COMException(e.GetType().FullName + e.Message);
            }
        }
        /// <summary>
        /// A null CommandText is sent as an empty string, and a DBNull Params is first turned into
        /// an empty string.
        /// </summary>
        public object AS_GetRecords(String ProviderName, int Count, out int RecsOut, int Options, String CommandText, ref object Params, ref object OwnerData)
        {
            if (CommandText == null)
                CommandText = "";
            if (Params is DBNull)
                Params = "";
            // The contract takes object[], so an array is sent as it is and any other value is
            // wrapped. For example, DBNull becomes a one-element array holding "", and a single
            // value 5 becomes [5].
            object[] d_entrada;
            if (Params is object[])
                d_entrada = (object[])Params;
            else
            {
                d_entrada = new object[1];
                d_entrada[0] = Params;
            }
            try
            {
                object o = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref d_entrada, ref OwnerData);
                // Params is reset to an empty string after every successful call. The array the
                // service returns in d_entrada is not copied back to the caller.
                Params = "";
                return o;
            }
            catch (FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (CommunicationException e)
            {
                // Same reconnect and single retry as on the first attempt, and Params is cleared
                // after the retry as well.
                InicializaServer();
                object o = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref d_entrada, ref OwnerData);
                Params = "";
                return o;
            }
            catch (TimeoutException e)
            {
                InicializaServer();
                object o = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref d_entrada, ref OwnerData);
                Params = "";
                return o;
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + e.Message);
            }
        }
        /// <summary>
        /// Data must be DBNull or an object array. DBNull is sent as a one-element array holding an
        /// empty string. The cast sits outside the try block, so any other type raises an
        /// InvalidCastException that is not turned into a COMException.
        /// </summary>
        public object AS_DataRequest(String ProviderName, object Data)
        {
            object[] d_entrada;
            if (!(Data is DBNull))
                d_entrada = (object[])Data;
            else
            {
                d_entrada = new object[1];
                d_entrada[0] = "";
            }

            try
            {
                return com.AS_DataRequest(ProviderName, d_entrada);
            }
            catch (FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (CommunicationException e)
            {
                // Only communication failures are retried here. A timeout is reported as the type
                // name followed by the inactivity text.
                InicializaServer();
                return com.AS_DataRequest(ProviderName, d_entrada);
            }
            catch (TimeoutException e)
            {
                throw new COMException(e.GetType().FullName + Message);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + e.Message);
            }
        }
        /// <summary>
        /// Takes no arguments. As in AS_DataRequest, only a communication failure leads to a
        /// reconnect and retry, and a timeout reports the inactivity text.
        /// </summary>
        public object AS_GetProviderNames()
        {
            try
            {
                return com.AS_GetProviderNames();
            }
            catch (FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (CommunicationException e)
            {
                InicializaServer();
                return com.AS_GetProviderNames();
            }
            catch (TimeoutException e)
            {
                throw new COMException(e.GetType().FullName + Message);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + e.Message);
            }
        }
        /// <summary>
        /// OwnerData is passed by reference, so the value the service returns for it goes back to
        /// the COM caller. Only communication failures are retried.
        /// </summary>
        public object AS_GetParams(String ProviderName, ref object OwnerData)
        {
            try
            {
                return com.AS_GetParams(ProviderName, ref OwnerData);
            }
            catch (FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (CommunicationException e)
            {
                InicializaServer();
                return com.AS_GetParams(ProviderName, ref OwnerData);
            }
            catch (TimeoutException e)
            {
                throw new COMException(e.GetType().FullName + Message);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + e.Message);
            }
        }
        /// <summary>
        /// Row is forwarded unchanged as an object. OwnerData comes back by reference, and the
        /// retry rules match AS_GetParams.
        /// </summary>
        public object AS_RowRequest(String ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            try
            {
                return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (CommunicationException e)
            {
                InicializaServer();
                return com.AS_RowRequest(ProviderName, Row, RequestType,ref OwnerData);
            }
            catch (TimeoutException e)
            {
                throw new COMException(e.GetType().FullName + Message);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + e.Message);
            }

        }
        /// <summary>
        /// Unlike the other provider calls, a communication failure is not retried here. It is
        /// rethrown as a COMException carrying only the exception's message. Params and OwnerData
        /// come back from the service by reference.
        /// </summary>
        public void AS_Execute(String ProviderName, String CommandText, ref object Params, ref object OwnerData)
        {
            try
            {
                com.AS_Execute(ProviderName, CommandText, ref Params, ref OwnerData);
            }
            catch (FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (CommunicationException e)
            {
                throw new COMException(e.Message);
            }
            catch (TimeoutException e)
            {
                throw new COMException(e.GetType().FullName + Message);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + e.Message);
            }
        }

        #endregion

        #region Implementation of IKNmParin
        /// <summary>
        /// The two values are stored so InicializaServer can rebuild the channel later. A previous
        /// channel is aborted, as its session may already have dropped.
        /// </summary>
        public void Set_Appserver(String valueA, String valueB)
        {
            g_valueA = valueA;
            g_valueB = valueB;
            // The cast relies on the channel object also implementing IClientChannel, as WCF
            // channel proxies do. Abort is used instead of Close so that an old, faulted channel
            // does not throw.
            if (com != null)
                ((IClientChannel)this.com).Abort();
            // Until this line runs, com is null and the forwarding calls fail with a
            // NullReferenceException, which most of them rethrow as a COMException through their
            // general handler.
            com = new ServiceWrapper<IKNmParinWCF>(valueA,valueB).Channel;
        }
        /// <summary>
        /// g_data_in is saved before the call, so InicializaServer can repeat the login after a
        /// reconnect even if this call fails. The input must be an object array; any other type
        /// raises an InvalidCastException, which the last handler turns into a COMException.
        /// </summary>
        public int ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError)
        {
            try
            {
                g_data_in = p_data_in;
                object[] d_entrada = (object[])p_data_in;
                object[] d_salida;
                int result = com.ProgramLogin(d_entrada, out d_salida, out p_txtError);
                p_data_out = d_salida;
                return result;
            }
            catch (FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (CommunicationException e)
            {
                // A communication failure or timeout is not thrown here. p_data_out becomes 0, the
                // error text becomes the exception message, and the result is 0, which
                // InicializaServer does not treat as a failed login.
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
            catch (Exception e)
            {
                throw new COMException(e.Message);
            }
        }
        /// <summary>
        /// DBNull input is sent as a one-element array holding an empty string, and any other input
        /// is cast before the try block. Nothing is retried; communication failures and timeouts
        /// both report the inactivity text.
        /// </summary>
        public int Generic(object pDataIN, out object pDataOUT)
        {
            object[] d_entrada;
            if (pDataIN is DBNull) { d_entrada = new object[1]; d_entrada[0] = ""; }
            else
                d_entrada = (object[])pDataIN;
            try
            {
                object[] d_salida;
                int result = com.Generic(d_entrada, out d_salida);
                pDataOUT = d_salida;
                return result;
            }
            catch (FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (CommunicationException e)
            {
                throw new COMException(e.GetType().FullName + Message);
            }
            catch (TimeoutException e)
            {
                throw new COMException(e.GetType().FullName + Message);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + e.Message);
            }
        }
        /// <summary>
        /// This method and the next four forward without any retry. Unlike the provider calls,
        /// their messages put two spaces between the type name and the text, except for service
        /// faults.
        /// </summary>
        public DateTime BuscarFechaServidor()
        {
            try
            {
                return com.BuscarFechaServidor();
            }
            catch (FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (CommunicationException e)
            {
                throw new COMException(e.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException e)
            {
                throw new COMException(e.GetType().FullName + "  " + Message);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + "  " + e.Message);
            }
        }
        public void ActualizarSalidas(string pStCodProg)
        {
            try
            {
                com.ActualizarSalidas(pStCodProg);
            }
            catch (FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (CommunicationException e)
            {
                throw new COMException(e.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException e)
            {
                throw new COMException(e.GetType().FullName + "  " + Message);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + "  " + e.Message);
            }
        }
        /// <summary>
        /// pArrPrograma must be an object array. The array the service returns is handed back
        /// through pDataOUT unchanged.
        /// </summary>
        public void BuscarPathProgramaArreglo(object pArrPrograma, string pStParams, string pStTipUsua,
            string pStCodUsua, out object pDataOUT)
        {
            try
            {
                object[] arr = (object[])pArrPrograma;
                object[] d_salida;

                com.BuscarPathProgramaArreglo(arr, pStParams, pStTipUsua, pStCodUsua, out d_salida);
                pDataOUT = d_salida;
            }
            catch (FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (CommunicationException e)
            {
                throw new COMException(e.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException e)
            {
                throw new COMException(e.GetType().FullName + "  " + Message);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + "  " + e.Message);
            }
        }
        public int GenerarRMT(object pDataIN)
        {
            try
            {
                // The cast is inside the try block, so a non-array input reaches the client as a
                // COMException naming InvalidCastException.
                object[] d_entrada = (object[])pDataIN;
                return com.GenerarRMT(d_entrada);
            }
            catch (FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (CommunicationException e)
            {
                throw new COMException(e.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException e)
            {
                throw new COMException(e.GetType().FullName + "  " + Message);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + "  " + e.Message);
            }
        }
        public void AsignaEmpresa(object pDataIN)
        {
            try
            {
                // Same cast and error handling as GenerarRMT; the service returns nothing.
                object[] d_entrada = (object[])pDataIN;
                com.AsignaEmpresa(d_entrada);
            }
            catch (FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (CommunicationException e)
            {
                throw new COMException(e.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException e)
            {
                throw new COMException(e.GetType().FullName + "  " + Message);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + "  " + e.Message);
            }
        }

        /// <summary>
        /// Retries once after a reconnect on either a communication failure or a timeout, and
        /// pStError comes from the retried call.
        /// </summary>
        public int EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError)
        {
            object[] d_entrada;

            try
            {
                d_entrada = (object[])pDataIN;
                object[] d_salida;

                int result = com.EjecutarSQL(d_entrada, out d_salida, out pStError);
                pDataOUT = d_salida;
                return result;
            }
            catch (FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (CommunicationException e)
            {
                InicializaServer();
                object[] d_salida;
                // pDataIN is cast again because d_entrada, assigned inside the try block, is not
                // definitely assigned in this handler.
                d_entrada = (object[])pDataIN;
                int result = com.EjecutarSQL(d_entrada, out d_salida, out pStError);
                pDataOUT = d_salida;
                return result;
            }
            catch (TimeoutException e)
            {
                InicializaServer();
                object[] d_salida;
                d_entrada = (object[])pDataIN;
                int result = com.EjecutarSQL(d_entrada, out d_salida, out pStError);
                pDataOUT = d_salida;
                return result;
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + "  " + e.Message);
            }
        }

        #endregion


        private void OnChannelFaulted(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Close on a faulted channel throws, so a faulted channel is aborted instead. If
        /// Set_Appserver was never called, com is null and nothing is closed.
        /// </summary>
        public void Dispose()
        {
            if (com != null)
            {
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
    }
}
