/*
 * Declares the COM-visible interface, under a fixed GUID, that COM clients call for server setup,
 * login and program operations. KAcProgp implements it together with the AS_ data methods.
 * Arguments and results travel as object variants, so COM callers can pass arrays, DBNull or
 * single values.
 */
using System;
using KAcProgpBD.ServiceReference;
using System.ServiceModel;
using System.Runtime.InteropServices;

namespace KAcProgpBD
{
    /// <summary>
    /// The fixed GUID keeps the interface identity stable for COM clients registered against it.
    /// </summary>
    [Guid("BC00724A-BE0D-4252-9A11-3C08A9D57DB6"), ComVisible(true)]
    public interface IKAcProgp
    {
        //Lado Servidor
        void Set_Appserver(String valueA, String valueB);

        //Login
        int ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError);

        //Generico
        int Generic(object pDataIN, out object pDataOUT);
        DateTime BuscarFechaServidor();
        void ActualizarSalidas(String pStCodProg);

        void BuscarPathProgramaArreglo(object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object pDataOUT);

        int GenerarRMT(object pDataIN);
        void AsignaEmpresa(object pDataIN);
        int EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError);
        int Procesar(object pDataIn, out object pDataOut, out string pStError);
        int Progreso(object pDataIn, out object pDataOut, out string pStError);
    }
}
