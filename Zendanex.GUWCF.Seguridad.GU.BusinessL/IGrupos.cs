/*
 * Declares replacing a user's system groups and reading them filtered by tag.
 */
namespace Zendanex.GUWCF.Seguridad.GU.BusinessL
{
    public interface IGrupos
    {
        string ModificarGrupos(string codigoU, GruposSistema gruposU);
        GruposSistema ListarGrupos(string codigoU, string filtroTAG);
    }
}
