/*
 * Declares user-administration operations that take a DatosUsuario or a user code and report each
 * result as a string, except the schedule and group changes, which report a bool.
 */
using System;

namespace Zendanex.GUWCF.Seguridad.GU.BusinessL
{
    public interface IGestorTransaccion
    {
        string Creacion(DatosUsuario datosU);
        string Modificacion(DatosUsuario datosU);
        /// <summary>
        /// Status changes take the user code and two int flags instead of a DatosUsuario, unlike
        /// IUsuario.CambiarEstado.
        /// </summary>
        string CambiarEstado(string codigoU, int activar, int bloqueado);
        string Transferencia(DatosUsuario datosU);
        string Retiro(DatosUsuario datosU);
        string SetPassWord(string codigoU, string oldPassword, string newPassword);
        string SetPassworGenericoAutomatico(string codigoU);

        bool ModificarHorario(string codigoU, HorarioUsuario horarioU);
        bool ModificarGrupos(string codigoU, GruposSistema gruposU);

        string GetDatosBasicosU(string codigoU);
        string ListarUsuarios(string criterio, String codigoU, string usrColumna);
        string ListarHorarios(String codigoU);
        string ListarGrupos(string codigoU, string tipoSistema, string filtroTAG);
    }
}
