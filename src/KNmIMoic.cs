/*
 * Adapts a WCF session channel to COM: each public method forwards its call to the channel held in
 * com and turns failures into COMException. Set_Appserver must run first, because it creates the
 * channel and keeps the two arguments for later reconnects. ProgramLogin keeps its input so that
 * InicializaServer can rebuild the channel and repeat the login. AS_ApplyUpdates, AS_GetRecords
 * and EjecutarSQL do that and retry once on a communication failure or a timeout. AS_DataRequest,
 * AS_GetProviderNames, AS_GetParams and AS_RowRequest retry only on a communication failure. The
 * other methods only report the failure, usually with the fixed InactivityMessage.
 */
using System;

namespace KNmIMoicBD
{
    /// <summary>
    /// AutoDual publishes a dual class interface, so COM clients can late-bind to every public
    /// member, including the Midas.IAppServer ones. The fixed GUID and ProgId keep the class
    /// identity the same across builds.
    /// </summary>
    [System.Runtime.InteropServices.ComVisible(true)]
    [System.Runtime.InteropServices.ClassInterface(System.Runtime.InteropServices.ClassInterfaceType.AutoDual)]
    [System.Runtime.InteropServices.Guid("6DA24C30-FC89-4687-A46C-88D8CCCCF733")]
    [System.Runtime.InteropServices.ProgId("KNmIMoicBD.KNmIMoic")]
    public class KNmIMoic : IKNmIMoic, Midas.IAppServer, IDisposable
    {
        /// <summary>
        /// Null until Set_Appserver runs, so every call before it fails inside the try and surfaces
        /// as a COMException. Aborted and replaced when InicializaServer reconnects.
        /// </summary>
        private ServiceReference.IAppServerService com;
        /// <summary>
        /// Input of the most recent ProgramLogin call, stored before that call runs, so
        /// InicializaServer repeats it even if the original login failed.
        /// </summary>
        private object g_data_in;
        /// <summary>
        /// Receives the output of the login repeated by InicializaServer, which checks it for the
        /// integer marker that ProgramLogin sets on a communication failure.
        /// </summary>
        private object g_data_out;
        /// <summary>
        /// Error text from the repeated login, used as the COMException message when
        /// InicializaServer gives up.
        /// </summary>
        private string g_Txterror;
        /// <summary>
        /// g_valueA and g_valueB hold the arguments of the last Set_Appserver call, so a reconnect
        /// builds the channel the same way.
        /// </summary>
        private string g_valueA;
        private string g_valueB;

        /// <summary>
        /// If the first call fails with a CommunicationException or a TimeoutException, the channel
        /// is rebuilt and the call is made once more. That second call sits inside a catch block,
        /// so any exception it raises reaches the caller unconverted.
        /// </summary>
        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            try
            {
                object result = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                // A null result becomes DBNull.Value, so the COM caller gets a DBNull variant;
                // this is the only method that maps null this way.
                if (result == null) return DBNull.Value;
                return result;
            }
            catch (System.ServiceModel.FaultException ex)
            {
                // FaultException derives from CommunicationException, so this catch must stay
                // above the CommunicationException one. Server-side faults are passed on with
                // their message and cause no reconnect.
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException)
            {
                // InicializaServer throws a COMException if the repeated login fails, and in that
                // case the retry below never runs.
                InicializaServer();
                object result = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                if (result == null) return DBNull.Value;
                return result;
            }
            catch (TimeoutException)
            {
                InicializaServer();
                object result = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                if (result == null) return DBNull.Value;
                return result;
            }
            catch (Exception ex)
            {
                // The type name and the message are joined with no separator, for example
                // "System.InvalidCastException" followed directly by the message text.
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + ex.Message);
            }
        }

        /// <summary>
        /// Normalizes the arguments before the try block, so the retry paths send exactly the same
        /// CommandText and parameter array as the first attempt.
        /// </summary>
        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object Params, ref object OwnerData)
        {
            // A null CommandText is sent as an empty string.
            if (CommandText == null) CommandText = "";
            // Params becomes an object[] in every case. DBNull becomes "" and is wrapped as { ""
            // }, a scalar 7 becomes { 7 }, and an array is passed unchanged. After a successful
            // call the caller's Params holds that array even if a scalar was passed in.
            if (Params is DBNull) Params = "";
            object[] p = Params is object[] ? (object[])Params : new object[] { Params };
            try
            {
                object result = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref p, ref OwnerData);
                // Params receives p as the server returns it, output parameter values included.
                Params = p;
                return result;
            }
            catch (System.ServiceModel.FaultException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException)
            {
                InicializaServer();
                object result = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref p, ref OwnerData);
                Params = p;
                return result;
            }
            catch (TimeoutException)
            {
                InicializaServer();
                object result = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref p, ref OwnerData);
                Params = p;
                return result;
            }
            catch (Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + ex.Message);
            }
        }

        /// <summary>
        /// DBNull input is sent as { "" }, and any other value is cast to object[]. The cast runs
        /// outside the try, so a non-array value raises InvalidCastException without conversion to
        /// COMException.
        /// </summary>
        public object AS_DataRequest(string ProviderName, object Data)
        {
            object[] d = !(Data is DBNull) ? (object[])Data : new object[] { "" };
            try
            {
                return com.AS_DataRequest(ProviderName, d);
            }
            catch (System.ServiceModel.FaultException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException)
            {
                InicializaServer();
                // Only communication failures are retried here; a timeout is reported with
                // InactivityMessage instead.
                return com.AS_DataRequest(ProviderName, d);
            }
            catch (TimeoutException ex)
            {
                // InactivityMessage is a fixed text, so the caller sees the type name followed
                // by that text, not the exception's own message.
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + InactivityMessage);
            }
            catch (Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + ex.Message);
            }
        }

        /// <summary>
        /// Follows the AS_DataRequest pattern: reconnect and retry once on a communication failure,
        /// and report a timeout as the type name followed by InactivityMessage.
        /// </summary>
        public object AS_GetProviderNames()
        {
            try
            {
                return com.AS_GetProviderNames();
            }
            catch (System.ServiceModel.FaultException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException)
            {
                InicializaServer();
                return com.AS_GetProviderNames();
            }
            catch (TimeoutException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + InactivityMessage);
            }
            catch (Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + ex.Message);
            }
        }

        /// <summary>
        /// OwnerData passes by reference straight to the channel, so the caller sees whatever the
        /// server writes back. Failures are handled as in AS_GetProviderNames.
        /// </summary>
        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            try
            {
                return com.AS_GetParams(ProviderName, ref OwnerData);
            }
            catch (System.ServiceModel.FaultException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException)
            {
                InicializaServer();
                return com.AS_GetParams(ProviderName, ref OwnerData);
            }
            catch (TimeoutException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + InactivityMessage);
            }
            catch (Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + ex.Message);
            }
        }

        /// <summary>
        /// Row is forwarded as is, with no DBNull or array normalization, and failures are handled
        /// as in AS_GetProviderNames.
        /// </summary>
        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            try
            {
                return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (System.ServiceModel.FaultException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException)
            {
                InicializaServer();
                return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (TimeoutException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + InactivityMessage);
            }
            catch (Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + ex.Message);
            }
        }

        /// <summary>
        /// Unlike the other AS_ methods there is no reconnect. A communication failure becomes a
        /// COMException carrying only its own message.
        /// </summary>
        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            try
            {
                com.AS_Execute(ProviderName, CommandText, ref Params, ref OwnerData);
            }
            catch (System.ServiceModel.FaultException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (TimeoutException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + InactivityMessage);
            }
            catch (Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + ex.Message);
            }
        }

        /// <summary>
        /// A communication failure or timeout is returned, not thrown: the result is 0, p_data_out
        /// is set to the integer 0 and p_txtError carries the message. InicializaServer relies on
        /// that integer to detect the failure.
        /// </summary>
        public int ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError)
        {
            try
            {
                // Stored before the call, so even a login that fails here is the one
                // InicializaServer repeats later.
                g_data_in = p_data_in;

                object[] dataOut;
                // A non-array input fails this cast inside the try and ends in the last catch,
                // whose COMException carries only the message, without the type name.
                int result = com.ProgramLogin((object[])p_data_in, out dataOut, out p_txtError);
                p_data_out = dataOut;
                return result;
            }
            catch (System.ServiceModel.FaultException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException ex)
            {
                p_data_out = 0;
                p_txtError = ex.Message;
                return 0;
            }
            catch (TimeoutException ex)
            {
                p_data_out = 0;
                p_txtError = ex.Message;
                return 0;
            }
            catch (Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
        }

        /// <summary>
        /// No reconnect: both a communication failure and a timeout are reported as the type name
        /// followed by InactivityMessage.
        /// </summary>
        public int Generic(object pDataIN, out object pDataOUT)
        {
            // DBNull is sent as { "" }, and anything else is cast to object[] outside the try, as
            // in AS_DataRequest.
            object[] par = !(pDataIN is DBNull) ? (object[])pDataIN : new object[] { "" };
            try
            {
                object[] dataOut;
                int result = com.Generic(par, out dataOut);
                pDataOUT = dataOut;
                return result;
            }
            catch (System.ServiceModel.FaultException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + InactivityMessage);
            }
            catch (TimeoutException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + InactivityMessage);
            }
            catch (Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + ex.Message);
            }
        }

        /// <summary>
        /// An instance field used as the COMException message for timeouts, and in several methods
        /// for communication failures as well.
        /// </summary>
        private string InactivityMessage = "El tiempo de inactividad ha sido superado, por favor ingrese nuevamente";

        /// <summary>
        /// Rebuilds the channel from the stored arguments and repeats the stored login. Result 1 is
        /// treated as failure and thrown with the server's error text, and so is a login that failed
        /// on a communication failure or timeout, which ProgramLogin returns as 0 with the integer
        /// 0 in place of the data.
        /// </summary>
        private void InicializaServer()
        {
            // Set_Appserver aborts the current channel and creates a new one from the stored
            // arguments before the login is repeated on it.
            Set_Appserver(g_valueA, g_valueB);
            // Failure is either a result of 1 or a login that ProgramLogin caught as a
            // communication failure or timeout, marked by the integer in g_data_out. A
            // FaultException during this login comes out of ProgramLogin as a COMException.
            if (ProgramLogin(g_data_in, out g_data_out, out g_Txterror) == 1 || g_data_out is int)
            {
                throw new System.Runtime.InteropServices.COMException(g_Txterror);
            }
        }

        /// <summary>
        /// This is the only place com is assigned. Every other member needs it to have run, and
        /// InicializaServer calls it again with the saved values.
        /// </summary>
        public void Set_Appserver(string valueA, string valueB)
        {
            g_valueA = valueA;
            g_valueB = valueB;

            // The previous channel is aborted, not closed: after a failure Close could wait or throw.
            if (com != null) ((System.ServiceModel.IClientChannel)com).Abort();
            // The contract requires a session, so each new channel starts a new server session;
            // InicializaServer repeats ProgramLogin on it after calling this method.
            com = new KactusDiscovery.ServiceWrapper<ServiceReference.IAppServerService>(valueA, valueB).Channel;
        }

        private void OnChannelFaulted(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Closing a faulted WCF channel throws, so a faulted channel is aborted and any other
        /// state is closed. The com reference is left in place.
        /// </summary>
        public void Dispose()
        {
            if (com != null)
            {
                if (((System.ServiceModel.IClientChannel)com).State == System.ServiceModel.CommunicationState.Faulted)
                {
                    ((System.ServiceModel.IClientChannel)com).Abort();
                }
                else
                {
                    ((System.ServiceModel.IClientChannel)com).Close();
                }
            }
        }

        /// <summary>
        /// The methods from here on share one shape: no reconnect, and every message is the
        /// exception type name, two spaces, then either InactivityMessage or the exception's own
        /// message.
        /// </summary>
        public DateTime BuscarFechaServidor()
        {
            try
            {
                return com.BuscarFechaServidor();
            }
            catch (System.ServiceModel.FaultException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + InactivityMessage);
            }
            catch (TimeoutException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + InactivityMessage);
            }
            catch (Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        /// <summary>
        /// Forwards the program code unchanged; failures are reported as in BuscarFechaServidor.
        /// </summary>
        public void ActualizarSalidas(string pStCodProg)
        {
            try
            {
                com.ActualizarSalidas(pStCodProg);
            }
            catch (System.ServiceModel.FaultException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + InactivityMessage);
            }
            catch (TimeoutException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + InactivityMessage);
            }
            catch (Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        /// <summary>
        /// The cast to object[] runs inside the try, so a non-array pArrPrograma ends as a
        /// COMException from the last catch.
        /// </summary>
        public void BuscarPathProgramaArreglo(object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object pDataOUT)
        {
            try
            {
                object[] dataOut;
                com.BuscarPathProgramaArreglo((object[])pArrPrograma, pStParams, pStTipUsua, pStCodUsua, out dataOut);
                // pDataOUT is assigned only on success. Every failure path throws, so the out
                // value is never left unassigned on a normal return.
                pDataOUT = dataOut;
            }
            catch (System.ServiceModel.FaultException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + InactivityMessage);
            }
            catch (TimeoutException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + InactivityMessage);
            }
            catch (Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        /// <summary>
        /// Returns the server's integer result unchanged; the input must be an object[], otherwise
        /// the last catch converts the cast failure.
        /// </summary>
        public int GenerarRMT(object pDataIN)
        {
            try
            {
                return com.GenerarRMT((object[])pDataIN);
            }
            catch (System.ServiceModel.FaultException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + InactivityMessage);
            }
            catch (TimeoutException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + InactivityMessage);
            }
            catch (Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        /// <summary>
        /// Same handling as GenerarRMT, with no return value.
        /// </summary>
        public void AsignaEmpresa(object pDataIN)
        {
            try
            {
                com.AsignaEmpresa((object[])pDataIN);
            }
            catch (System.ServiceModel.FaultException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + InactivityMessage);
            }
            catch (TimeoutException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + InactivityMessage);
            }
            catch (Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        /// <summary>
        /// Like AS_ApplyUpdates, this method reconnects and retries once on both a communication
        /// failure and a timeout. dataOut and result are declared outside the try so the retry
        /// branches can assign them.
        /// </summary>
        public int EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError)
        {
            object[] dataOut;
            int result;
            try
            {
                // The cast of pDataIN is inside the try; a non-array value is reported by the last
                // catch as the type name, two spaces and the message.
                result = com.EjecutarSQL((object[])pDataIN, out dataOut, out pStError);
                pDataOUT = dataOut;
                return result;
            }
            catch (System.ServiceModel.FaultException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException)
            {
                // Retries once after reconnecting.
                InicializaServer();
                // The retry runs inside the catch block, so an exception from this second call,
                // including a FaultException, reaches the caller unconverted.
                result = com.EjecutarSQL((object[])pDataIN, out dataOut, out pStError);
                pDataOUT = dataOut;
                return result;
            }
            catch (TimeoutException)
            {
                InicializaServer();
                result = com.EjecutarSQL((object[])pDataIN, out dataOut, out pStError);
                pDataOUT = dataOut;
                return result;
            }
            catch (Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }
    }
}
