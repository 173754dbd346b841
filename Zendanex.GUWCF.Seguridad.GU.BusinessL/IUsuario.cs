/*
 * Declares per-user data operations: bool-returning mutations, explicit Commit and RollBack,
 * existence and key lookups, and listings returned as strings or, for groups, as a GruposSistema.
 */
using System;

namespace Zendanex.GUWCF.Seguridad.GU.BusinessL
{
    public interface IUsuario
    {
        bool CreacionUsuario(DatosUsuario datosU);
        bool ModificacionUsuario(DatosUsuario datosU);
        bool CambiarEstado(DatosUsuario datosU);
        bool Transferencia(DatosUsuario datosU);
        bool Retiro(DatosUsuario datosU);
        bool Borrar(DatosUsuario datosU);
        /// <summary>
        /// Unlike SetPassWord, the generic reset takes only the user code and the new password,
        /// with no old password parameter.
        /// </summary>
        bool SetPassworGenericoAutomatico(string codigoU, string newPWD);
        bool SetPassWord(string codigoU, string oldPWD, string newPWD);
        bool Commit();
        bool RollBack();
        bool ExisteUsuario(string codigoU);
        string ModificarHorario(string codigoU, HorarioUsuario horarioU);
        string ModificarGrupos(string codigoU, GruposSistema gruposU);

        string GetDatosBasicosU(string codigoU);
        string ListarHorarios(String codigoU);
        GruposSistema ListarGrupos(String codigo, string filtroTAG);
        string ListarUsuarios(string criterio, String codigoU, string usrColumna);
        /// <summary>
        /// GetIdUsuario and GetCodigoUsuario each take a string key and return a string.
        /// </summary>
        string GetIdUsuario(string key);
        string GetCodigoUsuario(string key);
    }
}
