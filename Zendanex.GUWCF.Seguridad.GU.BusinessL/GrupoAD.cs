/*
 * Manages Active Directory group membership and lists directory groups, organizational units, or
 * the groups of one login. The constructor reads the domain, administrator account and password
 * from application settings and passes each through
 * ZendanexCryptedSqlDatabase.GetConnectionString. It also derives the base DN with GetDC, and
 * every directory call binds with those values. ModificarGrupos sorts the requested changes into
 * removals and additions and applies both through OperacionUsuarioGrupo. That method logs each
 * failed group under the "grupos" context and returns a message, where null or empty means no
 * group failed.
 */
using System;
using System.Collections.Generic;
using System.DirectoryServices;
using System.DirectoryServices.AccountManagement;
using System.Configuration;
using Zendanex.Servicio.Framework.Data;

namespace Zendanex.GUWCF.Seguridad.GU.BusinessL
{
    public class GrupoAD : IGrupos
    {

        private string domain;
        private string userAdmin;
        private string userPassAdmin;
        private string nombreSistema;

        /// <summary>
        /// Reassigned for each group that OperacionUsuarioGrupo looks up, so it holds the latest
        /// lookup result.
        /// </summary>
        private GroupPrincipal group;

        private string conexion;

        public GrupoAD(string nombreSistemaPadre)
        {
            domain = ConfigurationSettings.AppSettings["domain"];
            domain = ZendanexCryptedSqlDatabase.GetConnectionString(domain);
            userAdmin = ConfigurationSettings.AppSettings["userAdmin"];
            userAdmin = ZendanexCryptedSqlDatabase.GetConnectionString(userAdmin);
            userPassAdmin = ConfigurationSettings.AppSettings["userPassAdmin"];
            userPassAdmin = ZendanexCryptedSqlDatabase.GetConnectionString(userPassAdmin);
            
            nombreSistema = nombreSistemaPadre;
            conexion = GetDC(domain);
        }


        /// <summary>
        /// Turns a dotted domain into a distinguished name with one DC component per label, and a
        /// comma after every label but the last: "ventas.local" gives "DC=ventas,DC=local".
        /// </summary>
        public static string GetDC(string domainDA)
        {
            string resul = string.Empty;
            string[] unidades = domainDA.Split('.');
            int tam = unidades.Length;
            for (int i = 0; i < tam; i++)
            {
                resul += "DC=" + unidades[i];
                if (i != tam - 1)
                {
                    resul += ",";
                }
            }
            return resul;
        }


        #region metodos publicos

        public string ModificarGrupos(string codigoU, GruposSistema gruposU)
        {
            GruposSistema gruposAAgregar = new GruposSistema();
            GruposSistema gruposAEliminar = new GruposSistema();
            // Every entry is sorted before anything changes, so an unknown tipoOperacion throws
            // with the directory untouched.
            foreach (GrupoSistema grupoS in gruposU.grupos)
            {
                switch (grupoS.tipoOperacion)
                {
                    case GrupoSistema.AGREGAR:
                        gruposAAgregar.AddGrupoSistema(grupoS);
                        break;
                    case GrupoSistema.ELIMINAR:
                        gruposAEliminar.AddGrupoSistema(grupoS);
                        break;
                    case GrupoSistema.NADA:
                        //como finalmente no se modifica nada no se hace
                        break;
                    default:
                        throw new Exception("Error de programacion");
                }
            }
            // Removals run before additions, so a group listed in both ends with the user as a
            // member. Concatenating two null results gives "", which GestorPadre.ModificarGrupos
            // reads as success.
            string mensaje = OperacionUsuarioGrupo((int)Util.TipoOperacionG.Eliminar, codigoU, gruposAEliminar);
            mensaje += OperacionUsuarioGrupo((int)Util.TipoOperacionG.Agregar, codigoU, gruposAAgregar);
            return mensaje;
        }

        public GruposSistema ListarGrupos(string codigoU, string filtroTAG)
        {
            //buscar sus datos para saber en que grupo de AD esta
            GruposSistema gruposS = new GruposSistema();
            List<GrupoSistema> listaGrupo = new List<GrupoSistema>();
            GrupoSistema grupoS;
            string rutaLDAP = "LDAP://" + domain + "/" + conexion;

            // With no login the whole directory is searched; with one, only that login's groups
            // are returned through ListarUsuarioAllGrupos.
            if (string.IsNullOrEmpty(codigoU))
            {
            DirectoryEntry entradaDirectorio = new DirectoryEntry(rutaLDAP, userAdmin, userPassAdmin, AuthenticationTypes.Secure);

            DirectorySearcher _search = new DirectorySearcher(entradaDirectorio);
            // A null filter means "grupos"; any other text lists organizational units, so the
            // argument picks the object kind rather than being an LDAP filter.
            if (filtroTAG == null)
            {
                filtroTAG = "grupos";
            }
            if (filtroTAG == "grupos")
            {
                // Uses the same groupType value and critical-object exclusion that
                // ListarUsuarioAllGrupos applies to one login's groups.
                filtroTAG = "(&(objectClass=group)(groupType=-2147483646)(!(isCriticalSystemObject=TRUE)))";
            }
            else
            {
                filtroTAG = "(&(objectClass=organizationalUnit))";
            }
            _search.Filter = (filtroTAG);


            // FindAll runs before the try, so a search failure reaches the caller and skips the
            // disposals below.
            SearchResultCollection results = _search.FindAll();

            try
            {

                for (int i = 0; i < results.Count; i++)
                {

                    string selResult = results[i].Path;

                    int inicio, fin;

                    inicio = selResult.IndexOf("=", 1);
                    fin = selResult.IndexOf(",", 1);
                    // A path without '=' ends the listing with null, dropping groups already
                    // collected. A path without ',' makes Substring throw, and the catch returns
                    // an empty set.
                    if (-1 == inicio)
                    {
                        return null;
                    }
                    grupoS = new GrupoSistema();
                    grupoS.codigo = (selResult.Substring(inicio + 1, (fin - inicio) - 1));
                    grupoS.descripcion = (selResult.Substring(inicio + 1, (fin - inicio) - 1));
                    grupoS.tipoSistema = (nombreSistema);
                    listaGrupo.Add(grupoS);
                }
                gruposS.AddGruposSistema(listaGrupo);
            }
            catch (Exception)
            {
                // Any failure while reading results discards the partial list.
                return new GruposSistema();
            }
            finally
            {
                // The results, the searcher and the entry hold directory handles until disposed.
                results.Dispose();
                _search.Dispose();
                entradaDirectorio.Dispose();
            }

            return gruposS;
        }
            else
            {
                return ListarUsuarioAllGrupos(codigoU);
            }
        }

        /// <summary>
        /// Adds the user to every listed group regardless of each entry's own tipoOperacion.
        /// </summary>
        public string AddUsuarioGrupo(string login, GruposSistema listaGrupos)
        {
            return OperacionUsuarioGrupo((int)Util.TipoOperacionG.Agregar, login, listaGrupos);
        }
        #endregion


        #region metodos privados
        /// <summary>
        /// Agrega los grupos que tiene el usuario login
        /// </summary>
        private GruposSistema ListarUsuarioAllGrupos(string login)
        {

            GruposSistema gruposS = new GruposSistema();
            try
            {
                using (PrincipalContext contexto = new PrincipalContext(ContextType.Domain, domain, conexion, userAdmin, userPassAdmin))
                {
                    UserPrincipal usuario = UserPrincipal.FindByIdentity(contexto, login);

                    PrincipalSearchResult<Principal> grupos = usuario.GetGroups();


                    // Each group's raw attributes are read through its underlying DirectoryEntry,
                    // since groupType and isCriticalSystemObject are compared as strings.
                    foreach (GroupPrincipal grupo in grupos)
                    {

                        DirectoryEntry de = (DirectoryEntry)grupo.GetUnderlyingObject();
                        if (de.Properties["groupType"].Value.ToString() == "-2147483646")
                        {

                            try
                            {
                                // When isCriticalSystemObject is absent, its Value is null and
                                // ToString throws, and the catch adds the group anyway, so only
                                // groups whose attribute reads "True" are left out.
                                if (de.Properties["isCriticalSystemObject"].Value.ToString() != "True")
                                {

                                    GrupoSistema grupoS = new GrupoSistema();

                                    grupoS.codigo = grupo.Name;
                                    grupoS.descripcion = grupo.Name;
                                    grupoS.tipoSistema = nombreSistema;

                                    gruposS.grupos.Add(grupoS);
                                }
                            }
                            catch
                            {
                                GrupoSistema grupoS = new GrupoSistema();

                                grupoS.codigo = grupo.Name;
                                grupoS.descripcion = grupo.Name;
                                grupoS.tipoSistema = nombreSistema;

                                gruposS.grupos.Add(grupoS);
                            }

                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // A login missing from the directory or a directory error reaches the caller
                // instead of an empty list.
                throw new Exception("No se pudieron listar los grupos del usuario " + login + " en el directorio", ex);
            }

            return gruposS;
        }

        private string OperacionUsuarioGrupo(int operacion, string codigoU, GruposSistema listaGrupos)
        {
            string mensajeError = null;
            // One context, bound with the administrator account, serves every group in the list.
            using (PrincipalContext contexto = new PrincipalContext(ContextType.Domain, domain, conexion, userAdmin, userPassAdmin))
            {
                for (int iGrupo = 0; iGrupo < listaGrupos.grupos.Count; iGrupo++)
                {
                    try
                    {
                        // Groups are found by sAMAccountName taken from codigo. A group that isn't
                        // found leaves group null, so the next call throws into the catch.
                        group = GroupPrincipal.FindByIdentity(contexto, IdentityType.SamAccountName, listaGrupos.grupos[iGrupo].codigo);
                        // Any other operation code still reaches Save without a membership change.
                        if (operacion == (int)Util.TipoOperacionG.Agregar)
                        {
                            group.Members.Add(contexto, IdentityType.SamAccountName, codigoU);
                        }
                        if (operacion == (int)Util.TipoOperacionG.Eliminar)
                        {
                            group.Members.Remove(contexto, IdentityType.SamAccountName, codigoU);
                        }
                        // Each group is saved on its own, so groups handled before a failing one
                        // keep their change.
                        group.Save(contexto);
                    }
                    catch (Exception ex)
                    {
                        // Logs the failure under the "grupos" context as MODIFICARGRUPO. The
                        // message itself shows the numeric operation, not a word.
                        Util.Preparar_resultadoOperacion(true, ex.Message, nombreSistema, codigoU, TiposOperaciones.MODIFICARGRUPO, "grupos");
                        // Each failure overwrites mensajeError, so only the last failed group of
                        // this call is reported, though every failure was logged.
                        mensajeError = string.Format("No se pudo {0} el usuario: {1} del grupo: {2} debido a: {3} \n", operacion, codigoU, listaGrupos.grupos[iGrupo].descripcion, ex.Message);
                    }
                }
            }
            return mensajeError;
        }

        #endregion
    }
}
