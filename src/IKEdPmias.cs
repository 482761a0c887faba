/*
 * Declares the COM-visible contract for login, generic calls, the server date, program paths,
 * company assignment, SQL execution and connection setup. KEdPmias implements it along with
 * Midas.IAppServer, and COM callers pass arrays as plain object values.
 */
using System;
using System.Resources;
using System.Runtime.InteropServices;

using System.Windows;

namespace KEdPmiasBD
{
    [ComVisible(true)]
    [Guid("9FD7D1E0-0DCA-44BF-9B47-4DF7524431E3")]
    public interface IKEdPmias
    {
        void Set_Appserver(string valueA,string valueB);
        int ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError);
        int Generic(object pDataIN,out object pDataOUT);
        DateTime BuscarFechaServidor();
        void ActualizarSalidas(string pStCodProg);
        void BuscarPathProgramaArreglo(object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object pDataOUT);
        int GenerarRMT(object pDataIN);
        void AsignaEmpresa(object pDataIN);
        int EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError);
    }
}
