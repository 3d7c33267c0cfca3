/*
 * Declares the COM-visible operations, beyond Midas.IAppServer, that KGnLgepx forwards to the WCF
 * service. Parameters typed object travel as COM variants and are cast to object[] by the
 * implementation.
 */
namespace KGnLgepxBD
{
    using System;
    using System.Runtime.InteropServices;
    using KGnLgepxBD.ServiceReference;

    /// <summary>
    /// The fixed GUID is the interface identity COM clients bind to, so changing it breaks
    /// registered clients.
    /// </summary>
    [ComVisible(true)]
    [Guid("406CFAAA-4573-42FB-8737-F903E9F0F65C")]
    public interface IAppServerBridge
    {

        void Set_Appserver(String server, String service);

        int ProgramLogin(object p_data_in, out object p_data_out, out String p_txtError);

        int Generic(object pDataIN, out object pDataOUT);

        DateTime BuscarFechaServidor();

        void ActualizarSalidas(string pStCodProg);

        void BuscarPathProgramaArreglo(Object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out Object pDataOUT);

        int GenerarRMT(Object pDataIN);

        void AsignaEmpresa(Object pDataIN);

        int EjecutarSQL(Object pDataIN, out Object pDataOUT, out string pStError);
    }
}
