/*
 * Declares the COM-visible contract that COM clients use to reach KBiPurem: setting up the
 * channel, logging in, and calls that are forwarded to the remote service.
 */
namespace KBiPuremBD
{
    using System;
    using System.Runtime.InteropServices;

    [ComVisible(true)]
    [GuidAttribute("BEBE537C-C700-4EFA-BF8A-64486F6DD6CE")]
    public interface IKBiPurem
    {
        /// <summary>
        /// Must run before any other member, because it builds the channel that the other calls go
        /// through.
        /// </summary>
        void Set_Appserver(string server, string port);
        int ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError);
        int Generic(object pDataIN, out object pDataOUT);
        
        DateTime BuscarFechaServidor();
        void ActualizarSalidas(string pStCodProg);
        void BuscarPathProgramaArreglo(object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object pDataOUT);
        int GenerarRMT(object pDataIN);
        void AsignaEmpresa(object pDataIN);
        int EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError);
    }
}
