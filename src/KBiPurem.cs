/*
 * Exposes a remote WCF service to COM clients. Each public method turns COM variants into the
 * arrays the service contract expects, calls the current channel in com, and turns failures into
 * COMException. Set_Appserver must run first to build the channel. ProgramLogin remembers its
 * input so that InicializaServer can rebuild the channel and log in again after a communication
 * failure. Some methods then retry the call once on the new channel, while others report the
 * failure straight away, and server faults are never retried. Dispose closes or aborts whichever
 * channel is current.
 */
using KactusDiscovery;

namespace KBiPuremBD
{
    using System;
    using System.Runtime.InteropServices;

    /// <summary>
    /// AutoDual gives COM clients a generated class interface for both early and late binding, and
    /// the ProgId is the name they create the object by.
    /// </summary>
    [ComVisible(true)]
    [ClassInterface(ClassInterfaceType.AutoDual)]
    [Guid("4067828B-14AA-40FA-B3BE-F1B14E29B03E")]
    [ProgId("KBiPuremBD.KBiPurem")]
    public class KBiPurem : IKBiPurem, Midas.IAppServer, IDisposable
    {
        /// <summary>
        /// Channel proxy to the remote service, which stays null until Set_Appserver runs. A call
        /// made before that fails with NullReferenceException, which the catch-all blocks wrap in a
        /// COMException.
        /// </summary>
        ServiceReference.IKBiPuremWCF com;

        /// <summary>
        /// Input of the most recent ProgramLogin and its outputs. InicializaServer replays
        /// g_data_in to log in on a new channel, which overwrites g_data_out and g_Txterror.
        /// </summary>
        object g_data_in;
        object g_data_out;
        string g_Txterror;
        /// <summary>
        /// Address last given to Set_Appserver, kept so that a rebuilt channel points at the same
        /// server and port.
        /// </summary>
        string g_server;
        string g_port;

        /// <summary>
        /// Fixed user message saying the idle time was exceeded and asking the user to log in
        /// again. Most calls that are not retried send it in place of the exception text for
        /// timeouts and communication failures.
        /// </summary>
        string Message = "El tiempo de inactividad ha sido superado, por favor ingrese nuevamente";

        /// <summary>
        /// COM creation by ProgId needs a public parameterless constructor, and the object has no
        /// channel until Set_Appserver is called.
        /// </summary>
        public KBiPurem()
        { }

        //para re-crear un canal si éste MUERE
        void InicializaServer()
        {
            //recrea el canal y `programlogin()`
            Set_Appserver(g_server, g_port);
            // The contract requires a session, so the new channel is a fresh session that must be
            // logged into before the call is retried. A return of 1, which ProgramLogin also gives
            // for its own communication failures and timeouts, stops the retry with the error
            // text.
            if (ProgramLogin(g_data_in, out g_data_out, out g_Txterror) == 1)
                throw new System.Runtime.InteropServices.COMException(g_Txterror);
        }

        /// <summary>
        /// Stores the address for later reconnects, then swaps in a channel built by
        /// ServiceWrapper. Calling it again gives a separate session, so ProgramLogin has to be
        /// repeated.
        /// </summary>
        public void Set_Appserver(string server, string port)
        {
            this.g_server = server;
            this.g_port = port;

            // The old channel is aborted once the new one is built, so its connection is released.
            ServiceReference.IKBiPuremWCF previous = com;
            // If building the new channel throws, com still holds the previous channel and the
            // previous one is not aborted.
            com = new ServiceWrapper<ServiceReference.IKBiPuremWCF>(server, port).Channel;
            if (previous != null)
                ((System.ServiceModel.IClientChannel)previous).Abort();
        }

        private void OnChannelFaulted(object sender, EventArgs e)
        {
        }


        //Métodos delegados
        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            object AS_ApplyUpdatesRet;

            // FaultException derives from CommunicationException, so it is caught first. A fault
            // raised by the service is passed on as it is, and only transport failures and
            // timeouts lead to a reconnect.
            try
            {
                AS_ApplyUpdatesRet= com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                // A null result is replaced by DBNull.Value, which COM interop hands to the client
                // as a null variant rather than an empty one.
                if (AS_ApplyUpdatesRet == null)
                    return DBNull.Value;
                else
                    return AS_ApplyUpdatesRet;
            }
            catch (System.ServiceModel.FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException)
            {
                // Reconnects and retries once. An exception thrown by the retry inside this catch
                // block is not handled by the sibling catches, so it reaches the caller without
                // being rewrapped.
                InicializaServer();
                AS_ApplyUpdatesRet = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);

                if (AS_ApplyUpdatesRet == null)
                    return DBNull.Value;
                else
                    return AS_ApplyUpdatesRet;

            }
            catch (TimeoutException)
            {
                InicializaServer();

                AS_ApplyUpdatesRet = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);

                if (AS_ApplyUpdatesRet == null)
                    return DBNull.Value;
                else
                    return AS_ApplyUpdatesRet;
            }
            catch (Exception ex)
            {
                // The full type name is followed directly by the message with no separator, for
                // example "System.InvalidCastException" run together with the message text.
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object Params, ref object OwnerData)
        {
            object AS_GetRecordsRet;
            object[] mParams;

            // A null CommandText is sent as an empty string.
            if (CommandText == null)
                CommandText = "";

            if (Params is DBNull)
                Params = "";

            // Params always reaches the service as an object array. An array passes through,
            // DBNull (already changed to "") becomes {""}, and any other value, for example 5,
            // becomes the one-element array {5}.
            if (Params is object[] && !(Params is DBNull))
                mParams = (object[])Params;
            else
            {
                mParams = new object[1];
                mParams[0] = Params;
            }

            try
            {
                AS_GetRecordsRet = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref mParams, ref OwnerData);
                // After the call the caller's Params is replaced by an empty string, so values the
                // service wrote back into mParams are not returned to the caller.
                Params = "";
                return AS_GetRecordsRet;
            }
            catch (System.ServiceModel.FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException)
            {
                // Reconnects and retries once with the same mParams and OwnerData, handling a
                // second failure as in AS_ApplyUpdates.
                InicializaServer();
                AS_GetRecordsRet = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref mParams, ref OwnerData);
                Params = "";
                return AS_GetRecordsRet;

            }
            catch (TimeoutException)
            {
                InicializaServer();
                AS_GetRecordsRet = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref mParams, ref OwnerData);
                Params = "";
                return AS_GetRecordsRet;
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        public object AS_DataRequest(string ProviderName, object Data)
        {
            object[] mData;

            // This cast runs before the try, so a Data value that is neither DBNull nor an object
            // array throws InvalidCastException without the COMException wrapping. DBNull becomes
            // the one-element array {""}.
            if (!(Data is DBNull))
                mData = (object[])Data;
            else
            {
                mData = new object[1];
                mData[0] = "";
            }

            try
            {
                return com.AS_DataRequest(ProviderName, mData);
            }
            catch (System.ServiceModel.FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException)
            {
                // Only communication failures lead to a reconnect and one retry here. A timeout is
                // reported with the type name followed by the fixed Message.
                InicializaServer();
                return com.AS_DataRequest(ProviderName, mData);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + Message);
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
                // Follows the same pattern as AS_DataRequest: a communication failure reconnects
                // and retries once, and a timeout reports the fixed Message.
                return com.AS_GetProviderNames();
            }
            catch (System.ServiceModel.FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException)
            {
                InicializaServer();
                return com.AS_GetProviderNames();
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + Message);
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
                // OwnerData goes to the service by reference, with the same
                // reconnect-on-communication-failure rule as AS_GetProviderNames.
                return com.AS_GetParams(ProviderName, ref OwnerData);
            }
            catch (System.ServiceModel.FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException)
            {
                InicializaServer();
                return com.AS_GetParams(ProviderName, ref OwnerData);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + Message);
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
                // Row is passed on as received, without the array normalisation used for Data in
                // AS_DataRequest.
                return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (System.ServiceModel.FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException)
            {
                InicializaServer();
                return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + Message);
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
                // Unlike the other AS_ calls, a communication failure here is not retried. Its own
                // message is passed to the caller in a COMException.
                com.AS_Execute(ProviderName, CommandText, ref Params, ref OwnerData);
            }
            catch (System.ServiceModel.FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        //Adiciones
        public int ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError)
        {
            object[] mp_data_out;
            int iRetorno;

            try
            {
                // Stored before the cast so that InicializaServer can replay it. This is the only
                // place g_data_in is set, so reconnects use the input of the most recent
                // ProgramLogin, even a failed one.
                g_data_in = p_data_in;

                // A value that is not an object array fails here with InvalidCastException, which
                // the last catch reports with only its message.
                object[] data_in = (object[])p_data_in;
                iRetorno = com.ProgramLogin(data_in, out mp_data_out, out p_txtError);

                p_data_out = mp_data_out;

                return iRetorno;
            }
            catch (System.ServiceModel.FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException ex)
            {
                // A communication failure is reported by return value, with 1 and the error text,
                // rather than as an exception, so InicializaServer sees a failed re-login.
                p_data_out = 0;
                p_txtError = ex.Message;
                return 1;
            }
            catch (TimeoutException ex)
            {
                // Timeouts are handled like communication failures, returning 1 and the text.
                // p_data_out then holds the boxed integer 0 rather than an array.
                p_data_out = 0;
                p_txtError = ex.Message;
                return 1;
            }
            catch (Exception ex)
            {
                throw new COMException(ex.Message);
            }
        }

        public int Generic(object pDataIN, out object pDataOUT)
        {
            object[] mp_data_in;
            object[] mp_data_out;
            int iRetorno;

            // DBNull input is sent as the one-element array {""}. Any other input that is not an
            // array throws InvalidCastException before the try is entered.
            if (pDataIN is DBNull)
            {
                mp_data_in = new object[1];
                mp_data_in[0] = "";
            }
            else mp_data_in = (object[])pDataIN;

            try
            {
                iRetorno = com.Generic(mp_data_in, out mp_data_out);

                pDataOUT = mp_data_out;

                return iRetorno;
            }
            catch (System.ServiceModel.FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException ex)
            {
                // Generic never reconnects. Both communication failures and timeouts are reported
                // as the type name followed by the fixed Message.
                throw new COMException(ex.GetType().FullName + Message);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + Message);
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
            catch (System.ServiceModel.FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException ex)
            {
                // This method and the four after it put two spaces between the type name and the
                // text. Like Generic, they do not reconnect.
                throw new COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + Message);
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
                // Sends the code to the service with no reply value, and any failure ends the call
                // with a COMException.
                com.ActualizarSalidas(pStCodProg);
            }
            catch (System.ServiceModel.FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        public void BuscarPathProgramaArreglo(object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object pDataOUT)
        {
            object[] mPpArrPrograma;
            object[] mpDataOUT;
            try
            {
                // This cast is inside the try, so a pArrPrograma that is not an array is reported
                // as a COMException with the type name and message.
                mPpArrPrograma = (object[])pArrPrograma;

                com.BuscarPathProgramaArreglo(mPpArrPrograma, pStParams, pStTipUsua, pStCodUsua, out mpDataOUT);

                pDataOUT = mpDataOUT;
            }
            catch (System.ServiceModel.FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        public int GenerarRMT(object pDataIN)
        {
            object[] mpDataIN;
            int iRetorno;
            try
            {
                mpDataIN = (object[])pDataIN;

                // The service's integer result is returned unchanged, and no reconnect is
                // attempted on any failure.
                iRetorno = com.GenerarRMT(mpDataIN);

                return iRetorno;
            }
            catch (System.ServiceModel.FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        public void AsignaEmpresa(object pDataIN)
        {
            object[] mpDataIN;
            try
            {
                mpDataIN = (object[])pDataIN;

                // Sends the array with no reply value, and failures are wrapped like those of the
                // other calls that are not retried.
                com.AsignaEmpresa(mpDataIN);
            }
            catch (System.ServiceModel.FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        public int EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError)
        {
            object[] mpDataIN;
            object[] mpDataOUT;
            int iRetorno;
            try
            {
                mpDataIN = (object[])pDataIN;

                iRetorno = com.EjecutarSQL(mpDataIN, out mpDataOUT, out pStError);

                pDataOUT = mpDataOUT;

                return iRetorno;
            }
            catch (System.ServiceModel.FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException)
            {
                // Both communication failures and timeouts reconnect and retry once, as in
                // AS_ApplyUpdates. The input is cast again because the value assigned inside the
                // try is not definitely assigned in a catch block.
                InicializaServer();
                mpDataIN = (object[])pDataIN;
                iRetorno = com.EjecutarSQL(mpDataIN, out mpDataOUT, out pStError);
                pDataOUT = mpDataOUT;
                return iRetorno;
            }
            catch (TimeoutException)
            {
                InicializaServer();
                mpDataIN = (object[])pDataIN;
                iRetorno = com.EjecutarSQL(mpDataIN, out mpDataOUT, out pStError);
                pDataOUT = mpDataOUT;
                return iRetorno;
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        public void Dispose()
        {
            // With no channel built yet there is nothing to release.
            if (com != null)
            {
                System.ServiceModel.IClientChannel channel = (System.ServiceModel.IClientChannel)com;
                // Close on a faulted channel throws, so a faulted channel is aborted instead.
                // Close on a healthy channel ends the session in an orderly way.
                if (channel.State == System.ServiceModel.CommunicationState.Faulted)
                    channel.Abort();
                else
                    channel.Close();
            }
        }
    }
}
