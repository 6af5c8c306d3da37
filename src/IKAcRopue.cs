/*
 * Declares the COM-visible contract, under a fixed interface GUID, for login, generic, date, path,
 * SQL and company calls. Parameters are typed object so that arrays and DBNull arrive as variants
 * for the implementing class to convert.
 */
using System;
using System.Runtime.InteropServices;



namespace KAcRopueBD
{
    [ComVisible(true), Guid("753A09BC-FCC6-4331-AE28-368337322E41")]
    public interface IKAcRopue
    {
        void Set_Appserver(string valueA, string valueB);
        int ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError);
        int Generic(object pDataIN, out object pDataOUT);
        DateTime BuscarFechaServidor();
        void ActualizarSalidas(string pStCodProg);
        void BuscarPathProgramaArreglo(object pArrPrograma, String pStParams, String pStTipUsua, string pStCodUsua, out object pDataOUT);
        int GenerarRMT(object pDataIN);
        void AsignaEmpresa(object pDataIN);
        int EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError);
    }
}
