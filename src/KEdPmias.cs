/*
 * Exposes a COM class that passes Midas.IAppServer provider calls and the IKEdPmias operations on
 * to a WCF service channel. On the way it turns COM variant arguments into object arrays and turns
 * most errors into COMException. Set_Appserver must run first to build the channel held in com.
 * ProgramLogin should run next, because it stores the login data that InicializaServer replays
 * after a dropped connection. On a CommunicationException or TimeoutException, some methods
 * reconnect and repeat the call once, some reconnect but only report, and the rest only report. A
 * FaultException passes on just its server message, and Dispose closes or aborts the channel.
 */
using System;
using System.Windows;
using System.ServiceModel;
using System.ServiceModel.Configuration;
using System.Resources;
using System.Runtime.InteropServices;
using KactusDiscovery;

using KEdPmiasBD.ServiceReference;

namespace KEdPmiasBD
{
    [Guid("84285603-472F-4020-867A-35D85955B1CE")]
    [ProgId("KEdPmiasBD.KEdPmias")]
    [ClassInterface(ClassInterfaceType.AutoDual)]
    [ComVisible(true)]
    public class KEdPmias: IKEdPmias, Midas.IAppServer, IDisposable
    {
        /// <summary>
        /// Null until Set_Appserver runs, so a call made before that hits a NullReferenceException,
        /// which the general handler turns into a COMException.
        /// </summary>
        private IKEdPmiasWCF com;
        /// <summary>
        /// Holds the login data from the latest ProgramLogin call, so InicializaServer can log in
        /// again with the same values.
        /// </summary>
        private object g_data_in;
        /// <summary>
        /// Receive the output and error text of the re-login made by InicializaServer; the error
        /// text becomes the COMException message when that login fails.
        /// </summary>
        private object g_data_out;
        private string g_Txterror;
        /// <summary>
        /// Address values saved by Set_Appserver so the channel can be rebuilt.
        /// </summary>
        private string g_host;
        private string g_port;
        /// <summary>
        /// Placed right after the exception type name, with no separator in the AS_ methods and
        /// Generic, and after two spaces in the later methods.
        /// </summary>
        private string Message = "El tiempo de inactividad ha sido superado, por favor ingrese nuevamente";
        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            try
            {
				object result = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
				// A null result is returned as DBNull.Value, so the COM caller gets a null variant
				// rather than an empty one.
				if (result == null)
					return DBNull.Value;
				else
					return result;
            }
            catch (FaultException ex)
            {
                // FaultException derives from CommunicationException, so this handler must stay
                // first. Otherwise a server-side fault would trigger a re-login and be reported
                // as a dropped connection.
                throw new COMException(ex.Message);
            }
			catch (CommunicationException e)
			{
				// Rebuilds the channel and logs in again with the stored login data, but reports
				// the error instead of sending the delta again: the server may already have
				// applied it.
				InicializaServer();
				throw new COMException(e.GetType().FullName + Message);
            }
			catch (TimeoutException e)
			{
				// A timeout gets the same reconnect and report.
				InicializaServer();
				throw new COMException(e.GetType().FullName + Message);
			}
            catch (Exception ex)
            {
                // Other failures carry the exception type name followed directly by its message.
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }
        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object Params, ref object OwnerData)
        {
            // A null CommandText is sent as an empty string.
            if (CommandText == null)
                CommandText = "";
            // DBNull parameters become an empty string, and the next step wraps it, so the service
            // receives { "" }.
            if (Params is DBNull)
                Params = "";

            // The service contract takes object[], so a single non-array value is wrapped in a
            // one-element array; for example, 5 is sent as { 5 }.
            object[] o_params;
            if (Params is object[])
                o_params = (object[])Params;
            else
            {
                o_params = new object[1];
                o_params[0] = Params;
            }
            try
            {
                object result = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref o_params, ref OwnerData);
                // On success the caller always gets an empty string back in Params, and whatever
                // the service wrote into o_params is not passed on.
                Params = "";
                return result;
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException)
            {
                // Reconnects and repeats the same request once. The repeated call is outside the
                // try, so its exception leaves this method unwrapped; InicializaServer may also
                // throw a COMException here when the re-login fails.
                InicializaServer();
                object result = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref o_params, ref OwnerData);
                Params = "";
                return result;
            }
            catch (TimeoutException)
            {
                // A timeout gets the same reconnect and single repeat.
                InicializaServer();
                object result = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref o_params, ref OwnerData);
                Params = "";
                return result;
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        public object AS_DataRequest(string ProviderName, object Data)
        {
            object[] o_datain;
            // Any value other than DBNull must be an object[]. The cast runs before the try, so
            // another type escapes as an InvalidCastException, while DBNull is sent as { "" }.
            if (!(Data is DBNull))
                o_datain = (object[])Data;
            else
            {
                o_datain = new object[1];
                o_datain[0] = "";
            }
            try
            {
                return com.AS_DataRequest(ProviderName, o_datain);
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException)
            {
                // Reconnects and repeats once; a failure of the repeated call is not wrapped.
                InicializaServer();
                return com.AS_DataRequest(ProviderName, o_datain);
            }
            catch (TimeoutException e)
            {
                // Unlike GetRecords, a timeout here is reported without reconnecting.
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
				// Reconnects, then repeats the call once outside the try.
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
				return com.AS_GetParams(ProviderName, ref OwnerData);
			}
			catch (FaultException ex)
			{
				throw new COMException(ex.Message);
			}
			catch (CommunicationException)
			{
				// Reconnects, then repeats the call once outside the try.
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
				// Reconnects, then repeats the call once outside the try.
				InicializaServer();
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
				// A dropped connection is reported with only its message: there is no reconnect
				// and no type name.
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

        public int ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError)
        {
            try
            {
                // Stored before the cast so that InicializaServer later replays exactly what the
                // caller passed, even if this call fails.
                g_data_in = p_data_in;
                object[] datain = (object[])p_data_in;
                object[] data_out;

                int result = com.ProgramLogin(datain, out data_out, out p_txtError);
                p_data_out = data_out;
                return result;
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException e)
            {
                // Connection failures and timeouts are returned rather than thrown, as a result of
                // 0, a boxed 0 in p_data_out and the error text. InicializaServer relies on that
                // boxed int to detect a failed re-login.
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
                // Other errors carry only the message, without the type name.
                throw new COMException(ex.Message);
            }
        }
        public int Generic(object pDataIN, out object pDataOUT)
        {
            object[] o_datain;
            // DBNull is sent as { "" }. Any other value must already be an object[], and the cast
            // is outside the try.
            if (pDataIN is DBNull)
            {
                o_datain = new object[1];
                o_datain[0] = "";
            }
            else
                o_datain = (object[])pDataIN;

			try
			{
				object[] data_out;
				int result = com.Generic(o_datain, out data_out);
				pDataOUT = data_out;
				return result;
			}
			catch (FaultException ex)
			{
				throw new COMException(ex.Message);
			}
			catch (CommunicationException e)
			{
				// There is no reconnect here; the caller gets the type name followed directly by
				// Message.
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
				// From here on, errors put two spaces between the type name and the text. Neither
				// this method nor the four after it reconnects.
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
				// The cast is inside the try, so a non-array argument comes back as a COMException
				// naming InvalidCastException.
				object[] arr_programa = (object[])pArrPrograma;
				object[] data_out;
				com.BuscarPathProgramaArreglo(arr_programa, pStParams, pStTipUsua, pStCodUsua, out data_out);
				// The object[] result goes back to the COM caller as a single object.
				pDataOUT = data_out;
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
				// As in BuscarPathProgramaArreglo, a failed cast becomes a COMException.
				object[] DataIN = (object[])pDataIN;
				return com.GenerarRMT(DataIN);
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
				object[] datain = (object[])pDataIN;
				com.AsignaEmpresa(datain);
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

        public int EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError)
        {
            try
            {
                // A failed cast here is also reported as a COMException and does not trigger a
                // reconnect.
                object[] DataIN = (object[])pDataIN;
                object[] DataOUT;
                int result = com.EjecutarSQL(DataIN, out DataOUT, out pStError);
                pDataOUT = DataOUT;
                return result;
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
			catch (CommunicationException e)
			{
				// The channel is rebuilt after re-login, but the statement is not run again: the
				// server may already have run it.
				InicializaServer();
				throw new COMException(e.GetType().FullName + "  " + Message);
			}
			catch (TimeoutException e)
			{
				InicializaServer();
				throw new COMException(e.GetType().FullName + "  " + Message);
			}
			catch (Exception ex)
			{
				throw new COMException(ex.GetType().FullName + "  " + ex.Message);
			}
        }

        /// <summary>
        /// Order matters: the channel must be rebuilt from the stored address values before the
        /// login, or the login would go through the broken channel. A result of 1 counts as a
        /// failed login, and so does the 0 that ProgramLogin returns with 0 in p_data_out when
        /// the connection or a timeout fails.
        /// </summary>
        private void InicializaServer()
        {
            Set_Appserver(g_host, g_port);
            if (ProgramLogin(g_data_in, out g_data_out, out g_Txterror) == 1 || g_data_out is int)
                throw new COMException(g_Txterror);
        }
        /// <summary>
        /// Both values are kept so InicializaServer can rebuild the same connection. Calling this
        /// aborts the previous channel once the new one is made.
        /// </summary>
        public void Set_Appserver(string valueA, string valueB)
        {
            // The values are saved before the wrapper is built, so they are kept even if building
            // it throws.
            g_host = valueA;
            g_port = valueB;
			ServiceWrapper<IKEdPmiasWCF> serviceWrapper = new ServiceWrapper<IKEdPmiasWCF>(
				valueA,
				valueB);

			// If building the wrapper throws, this line is never reached and com keeps the old
			// channel.
			if (com != null)
				((IClientChannel)com).Abort();
			com = serviceWrapper.Channel;
		}
		private void OnChannelFaulted(
			object sender,
			EventArgs e)
		{
		}
		public void Dispose()
		{
			if (com != null)
			{
				// Close throws on a faulted channel, so a faulted one is aborted instead, and any
				// other state gets an orderly close.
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
