/*
 * Declares the COM-visible contract, fixed by its Guid, for the application-specific operations
 * that KNmIausp exposes alongside the Midas IAppServer members. Every argument and result crosses
 * COM as object, string, int or DateTime.
 */
using System;

using System.Runtime.InteropServices;

namespace KNmIauspBD
{
    [ComVisible(true)]
    [Guid("6A485FD1-95BE-4866-B413-D3F7733E0174")]
    public interface IKNmIausp
    {
        /// <summary>
        /// KNmIausp creates its service channel only here, so this must be called before any other
        /// member or those calls fail.
        /// </summary>
        void Set_Appserver(string host, string port);
        int ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError);
        int Generic(object pDataIN, out object pDataOUT);
        DateTime BuscarFechaServidor();
        void ActualizarSalidas(string pStCodProg);
        void BuscarPathProgramaArreglo(object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object pDataOUT);
        int GenerarRMT(object pDataIN);
        void AsignaEmpresa(object pDataIN);
        int EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError);
        int procesar(object pDataIn, out object pDataOut, out string pStError);
        int progreso(object pDataIn, out object pDataOut, out string pStError);
        int LeerEscribirConfig(object pDataIn, out object pDataOut, out string pStError);
    }
}
