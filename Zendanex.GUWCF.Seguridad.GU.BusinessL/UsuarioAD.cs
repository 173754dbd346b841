/*
 * Creates, changes, enables or disables, deletes and re-passwords domain user accounts in Active
 * Directory through System.DirectoryServices.AccountManagement, behind the IUsuario interface. It
 * connects with an administrator account and a domain read from configuration. Each public
 * operation calls a private method with the internal flag false, and that method records the
 * operation code and the affected user data in instance fields before it touches the directory.
 * RollBack reads those fields and runs the inverse private method with the flag true, so it has to
 * run on the same instance right after the operation it undoes. With the flag true, failures
 * return false instead of throwing.
 */
using System;
using System.Configuration;
using System.DirectoryServices.AccountManagement;
using System.ServiceModel;
using Zendanex.Servicio.Framework.Data;
using System.Data.SqlClient;
using System.Text;

namespace Zendanex.GUWCF.Seguridad.GU.BusinessL
{
    /// <summary>
    /// An instance carries the last operation's code and data from one call to the next. Every
    /// operation overwrites them, including the ones RollBack runs itself, so a second RollBack
    /// reverses the first one.
    /// </summary>
    public class UsuarioAD : IUsuario
    {
        /// <summary>
        /// Bloqueado value that disables the account. CargarCurrentDatosU maps an account whose
        /// Enabled is not true back to this value, and an enabled account to 0.
        /// </summary>
        const int BLOQUEADO = 1;
        ResultadoOperacion resultadoOperacion;
        /// <summary>
        /// Used as the context server name, as the source of the DC path in GetDC, and as the
        /// UserPrincipalName suffix.
        /// </summary>
        string domain;
        /// <summary>
        /// The administrator credentials below are passed to every PrincipalContext this class
        /// opens.
        /// </summary>
        string userAdmin;
        string userPassAdmin;
        string nombreSistema = null;
        /// <summary>
        /// User data that RollBack acts on. It holds the input for a creation, the directory values
        /// read before a modification or state change, and the values read just before a deletion.
        /// </summary>
        DatosUsuario datosUinterno;
        /// <summary>
        /// Code from TiposOperaciones of the last operation started. Its default 0 is OTRAS, which
        /// RollBack rejects through its default branch.
        /// </summary>
        int tipoOperacion;
        /// <summary>
        /// True when the last operation threw. RollBack then does nothing, because the change never
        /// reached the directory.
        /// </summary>
        bool errorInterno;
        /// <summary>
        /// Distinguished name of the container that every PrincipalContext is rooted at. It starts
        /// as the domain root, such as "DC=ventas,DC=local", and Creacion can narrow it to an
        /// organizational unit.
        /// </summary>
        string conexion;

        #region Metodos constructores
         
        /// <summary>
        /// Each setting value is passed through ZendanexCryptedSqlDatabase.GetConnectionString
        /// before use. The base container path is derived once from the resulting domain.
        /// </summary>
        public UsuarioAD(string nombreSistemaPadre)
        {
            domain = System.Configuration.ConfigurationSettings.AppSettings["domain"];
            domain = ZendanexCryptedSqlDatabase.GetConnectionString(domain); 
            userAdmin = System.Configuration.ConfigurationSettings.AppSettings["userAdmin"];
            userAdmin = ZendanexCryptedSqlDatabase.GetConnectionString(userAdmin);
            userPassAdmin = System.Configuration.ConfigurationSettings.AppSettings["userPassAdmin"];
            userPassAdmin = ZendanexCryptedSqlDatabase.GetConnectionString(userPassAdmin);
            resultadoOperacion = new ResultadoOperacion();
            errorInterno = false;
            nombreSistema = nombreSistemaPadre;
            // Start at the domain root, so lookups cover the whole domain until a creation with an
            // organizational unit changes conexion.
            conexion = GetDC(domain);
        }
        #endregion
        
        #region Metodos Publicos de interfaz IUsuario

        /// <summary>
        /// Looks the account up by SamAccountName inside the conexion container. After Creacion has
        /// narrowed conexion to an OU, this call and later ones only find accounts in that OU.
        /// </summary>
        public bool ExisteUsuario(string codigoU)
        {
            using (PrincipalContext principalcontext = new PrincipalContext(ContextType.Domain, domain, conexion, userAdmin, userPassAdmin))
            {
                UserPrincipal user = UserPrincipal.FindByIdentity(principalcontext, IdentityType.SamAccountName, codigoU);
                if (user == null)
                {
                    return false;
                }
                return true;
            }
        }
        public string GetPassWord(string codigoU)
        {
            throw new NotSupportedException();
        }
        public bool CreacionUsuario(DatosUsuario datosU)
        {
            return Creacion(datosU, false);
        }
        public bool ModificacionUsuario(DatosUsuario datosU)
        {
            return ModificacionUsuario(datosU, false);
        }
        public bool Transferencia(DatosUsuario datosU)
        {
            return Transferencia(datosU, false);
        }
        public bool CambiarEstado(DatosUsuario datosU)
        {
            return CambiarEstado(datosU, false);
        }
        /// <summary>
        /// CambiarEstado records CAMBIOESTADO, not RETIRO, so RollBack after a Retiro takes the
        /// CAMBIOESTADO branch. Both branches make the same call.
        /// </summary>
        public bool Retiro(DatosUsuario datosU)
        {
            //ten en cuenta que depende de Cambiar el estado.
            return CambiarEstado(datosU);

        }
        public bool Borrar(DatosUsuario datosU)
        {
            return Borrar(datosU, false);
        }
        public bool SetPassWord(string codigoU, string oldPWD, string newPWD)
        {
            return SetPassWord(codigoU, oldPWD, newPWD, false);
        }
        public bool SetPassworGenericoAutomatico(string codigoU, string newPWD)
        {
            return SetpassworGenericoAutomatico(codigoU, newPWD, false);
        }
        public string ModificarHorario(string codigoU, HorarioUsuario horarioU)
        {
            return null;
        }
        public string ModificarGrupos(string codigoU, GruposSistema gruposU)
        {
            // Checks that the account exists before any group work is handed to GrupoAD.
            if (!ExisteUsuario(codigoU))
            {
                throw new PrincipalExistsException("El usuario no Existe en el directorio actico");
            }

            GrupoAD grupoAD = new GrupoAD(nombreSistema);
            // Copies into a new collection only the entries that gruposU returns for
            // nombreSistema, so groups of other systems are not passed on. The string that GrupoAD
            // returns is handed back unchanged.
            GruposSistema gsistema = new GruposSistema();
            gsistema.AddGruposSistema(gruposU.GetGruposSistemaList(nombreSistema));
            return grupoAD.ModificarGrupos(codigoU, gsistema);
        }
        public GruposSistema ListarGrupos(string codigoU, string filtroTAG)
        {
            GrupoAD grupoAD = new GrupoAD(nombreSistema);
            return grupoAD.ListarGrupos(codigoU, filtroTAG);

        }
        public string ListarUsuarios(string criterio, string codigoU, string usrColumna)
        {
            throw new NotSupportedException();
        }
        public string GetDatosBasicosU(string codigoU)
        {
            throw new NotSupportedException();
        }

        public string ListarHorarios(string codigoU)
        {
            throw new NotSupportedException();
        }
        /// <summary>
        /// Each operation saves its change to the directory as it runs, so nothing is left pending
        /// to confirm here.
        /// </summary>
        public bool Commit()
        {
            return true;
        }
        /// <summary>
        /// Undoes the last operation by running its inverse on datosUinterno with the internal flag
        /// set. A failed inverse returns false instead of throwing.
        /// </summary>
        public bool RollBack()
        {
            if (errorInterno)
            {
                //no hacer nada
                return true;
            }
            // Example: after CreacionUsuario of "jperez", datosUinterno holds that user's input,
            // so the CREARUSUARIO branch deletes "jperez". After Borrar, datosUinterno holds the
            // values read before deletion, and Creacion re-creates the account from them.
            switch (tipoOperacion)
            {
                case TiposOperaciones.CREARUSUARIO:
                    return Borrar(datosUinterno, true);
                case TiposOperaciones.MODIFICARUSUARIO:
                    return ModificacionUsuario(datosUinterno, true);
                // Transferencia makes no directory change, and neither password path keeps the
                // previous password, so these cases report that nothing could be undone.
                case TiposOperaciones.TRANSFERENCIA:
                    return false;
                case TiposOperaciones.CAMBIOESTADO:
                    return CambiarEstado(datosUinterno, true);
                case TiposOperaciones.RETIRO:
                    return CambiarEstado(datosUinterno, true);
                case TiposOperaciones.BORRAR:
                    return Creacion(datosUinterno, true);
                case TiposOperaciones.CAMBIOPASSWORDUSUARIO:
                    return false;
                case TiposOperaciones.CAMBIOAUTOMATICOPASSWORDUSUARIO:
                    return false;
                // Reached for codes with no inverse, and also on a new instance where
                // tipoOperacion is still OTRAS.
                default:
                    throw new Exception("Error de programacion, debe controlar los tipos de operaciones a realizar");


            }
        }
        public string GetIdUsuario(string key)
        {

            return string.Empty;
        }

        public string GetCodigoUsuario(string key)
        {
            return string.Empty;
        }
        #endregion

        #region metodosPrivados

        /// <summary>
        /// With isInterno set, which is how RollBack calls it after Borrar, an existing account or
        /// any failure gives false instead of an exception.
        /// </summary>
        private bool Creacion(DatosUsuario datosU, bool isInterno)
        {
            string errorGrupos = null;
            try
            {
                // State is recorded before the existence check, so RollBack knows what to undo
                // even if a later step throws.
                errorInterno = false;
                tipoOperacion = TiposOperaciones.CREARUSUARIO;
                datosUinterno = datosU;
                if (ExisteUsuario(datosU.CodigoUsuario))
                {
                    if (isInterno)
                    {
                        return false;
                    }
                    throw new PrincipalExistsException("El usuario ya Existe en el directorio activo: " + datosU.Nombres + " " + datosU.PrimerApellido + " " + datosU.SegundoApellido);
                }

                // For a creation this only makes sure Grupos is not null, so the GetGruposSistema
                // call after Save cannot fail on a null collection.
                AsignacionDatos(datosU, true);

                // The field conexion is reassigned here, so this context and every later one on
                // this instance use this container path. It is built from the domain each time, so
                // a second creation does not stack the units.
                if (!string.IsNullOrEmpty(datosU.UnidadOrganizacional))
                {
                    conexion = string.Format("OU={0},{1}", EscaparValorDN(datosU.UnidadOrganizacional), GetDC(domain));
                }
                using (PrincipalContext principalcontext = new PrincipalContext(ContextType.Domain, domain, conexion, userAdmin, userPassAdmin))
                {
                    UserPrincipal user = new UserPrincipal(principalcontext);
                    user.SamAccountName = datosU.CodigoUsuario;
                    user.SetPassword(datosU.Password);
                    // Name and DisplayName join the given names and both surnames with spaces,
                    // such as "Juan Perez Gomez". Surname gets only the two surnames, such as
                    // "Perez Gomez".
                    user.Name = datosU.Nombres + " " + datosU.PrimerApellido + " " + datosU.SegundoApellido;
                    user.GivenName = datosU.Nombres;

                    // Email is left unset when it is empty or exactly "N.A". This comparison is
                    // case-sensitive, unlike the one in ModificacionUsuario.
                    if (!string.IsNullOrEmpty(datosU.Email) && datosU.Email != "N.A")
                    {
                        user.EmailAddress = datosU.Email;
                    }

                    user.Surname = datosU.PrimerApellido + " " + datosU.SegundoApellido;
                    user.DisplayName = datosU.Nombres + " " + datosU.PrimerApellido + " " + datosU.SegundoApellido;
                    user.UserPrincipalName = user.SamAccountName + "@" + domain;

                    // As in CambiarEstado, Bloqueado equal to 1 disables the account and any other
                    // value enables it.
                    if (datosU.Bloqueado == BLOQUEADO)
                    {
                        user.Enabled = false;
                    }
                    else
                    {
                        user.Enabled = true;
                    }
                    user.Save(principalcontext);

                    // Groups are assigned only after Save, because the account has to exist first.
                    // A non-null return from AddUsuarioGrupo is an error text and becomes an
                    // exception.
                    GrupoAD grupoAD = new GrupoAD(nombreSistema);
                    errorGrupos = grupoAD.AddUsuarioGrupo(datosU.CodigoUsuario, datosU.Grupos.GetGruposSistema(nombreSistema));
                    if (errorGrupos != null)
                    {
                        throw new Exception(errorGrupos);
                    }
                }
            }
            catch (Exception e)
            {
                // When errorGrupos is set, the account was already saved and only the group
                // assignment failed. errorInterno is cleared so that RollBack still deletes the
                // account that was created.
                errorInterno = true;
                // Exceptions thrown before Save leave errorGrupos null and errorInterno true, so
                // RollBack does nothing.
                if (errorGrupos != null)
                {
                    errorInterno = false;
                }

                if (!isInterno)
                {
                    throw e;
                }
                return false;
            }
            return true;
        }

        /// <summary>
        /// Fills empty fields from the directory, writes the names and email, then replaces
        /// datosUinterno with the values from before the change so that RollBack can write them
        /// back.
        /// </summary>
        private bool ModificacionUsuario(DatosUsuario datosU, bool isInterno)
        {
            DatosUsuario datosUanterior = null;
            try
            {
                errorInterno = false;
                tipoOperacion = TiposOperaciones.MODIFICARUSUARIO;
                datosUinterno = datosU;
                if (!ExisteUsuario(datosU.CodigoUsuario))
                {
                    if (isInterno)
                    {
                        return false;
                    }
                    throw new PrincipalExistsException("El usuario no Existe: " + datosU.Nombres + " " + datosU.PrimerApellido + " " + datosU.SegundoApellido);
                }

                // Loads the current directory values and copies them into any empty CodigoUsuario,
                // Nombres, Email or PrimerApellido of datosU. It modifies the caller's object.
                AsignacionDatos(datosU, false);
                // The snapshot is skipped on internal calls, so during RollBack datosUinterno
                // keeps the old values that are being restored.
                if (!isInterno)
                {
                    datosUanterior = CargarCurrentDatosU(datosU.CodigoUsuario);
                }

                using (PrincipalContext principalcontext = new PrincipalContext(ContextType.Domain, domain, conexion, userAdmin, userPassAdmin))
                {
                    // No null check is needed here, because ExisteUsuario has just found the
                    // account in the same container.
                    UserPrincipal user = UserPrincipal.FindByIdentity(principalcontext, IdentityType.SamAccountName, datosU.CodigoUsuario);
                    user.GivenName = datosU.Nombres;

                    // ToUpper makes "n.a" or "N.a" count as no email too. An empty or "N.A" email
                    // leaves the stored address unchanged.
                    if (!string.IsNullOrEmpty(datosU.Email) && datosU.Email.ToUpper() != "N.A")
                    {
                        user.EmailAddress = datosU.Email;
                    }

                    user.Surname = datosU.PrimerApellido + " " + datosU.SegundoApellido;
                    user.DisplayName = datosU.Nombres + " " + datosU.PrimerApellido + " " + datosU.SegundoApellido;
                    user.Save(principalcontext);
                }

                // datosUinterno now holds the values from before the change, so RollBack restores
                // them instead of reapplying the new ones.
                if (datosUanterior != null)
                {
                    datosUinterno = datosUanterior;
                }
            }
            catch (Exception e)
            {
                errorInterno = true;
                if (!isInterno)
                {
                    throw e;
                }
                return false;
            }
            return true;
        }
        private bool Transferencia(DatosUsuario datosU, bool isInterno)
        {
            return true;
        }
        /// <summary>
        /// Sets Enabled from Bloqueado on an existing account. Before saving, it reads the current
        /// state so that RollBack can set it back.
        /// </summary>
        private bool CambiarEstado(DatosUsuario datosU, bool isInterno)
        {
            DatosUsuario datosUanterior = null;
            try
            {
                errorInterno = false;
                tipoOperacion = TiposOperaciones.CAMBIOESTADO;
                datosUinterno = datosU;
                if (ExisteUsuario(datosU.CodigoUsuario))
                {
                    if (!isInterno)
                    {
                        // The snapshot keeps Bloqueado as 0 or 1 from the account's Enabled value.
                        // This is what RollBack reapplies.
                        datosUanterior = CargarCurrentDatosU(datosU.CodigoUsuario);
                    }

                    using (PrincipalContext principalcontext = new PrincipalContext(ContextType.Domain, domain, conexion, userAdmin, userPassAdmin))
                    {
                        UserPrincipal user = UserPrincipal.FindByIdentity(principalcontext, IdentityType.SamAccountName, datosU.CodigoUsuario);
                        if (datosU.Bloqueado == BLOQUEADO)
                        {
                            user.Enabled = false;
                        }
                        else
                        {
                            user.Enabled = true;
                        }
                        user.Save(principalcontext);
                    }
                    // After this swap, RollBack calls CambiarEstado with the old Bloqueado value
                    // and so restores the earlier enabled or disabled state.
                    if (datosUanterior != null)
                    {
                        datosUinterno = datosUanterior;
                    }
                }
                else
                {
                    if (isInterno)
                    {
                        return false;
                    }
                    throw new PrincipalExistsException(string.Format("El usuario no Existe: {0} {1} {2}", datosU.Nombres, datosU.PrimerApellido, datosU.SegundoApellido));
                }
            }
            catch (Exception e)
            {
                errorInterno = true;
                if (!isInterno)
                {
                    throw e;
                }
                return false;
            }
            return true;
        }
        /// <summary>
        /// Deletes an existing account. When the account is missing, it throws, or returns false
        /// when isLlamadoInterno is set.
        /// </summary>
        private bool Borrar(DatosUsuario datosU, bool isLlamadoInterno)
        {
            try
            {
                errorInterno = false;
                tipoOperacion = TiposOperaciones.BORRAR;
                datosUinterno = datosU;
                if (ExisteUsuario(datosU.CodigoUsuario))
                {
                    // The account's values are read before Delete, because RollBack's Creacion can
                    // only re-create the account from this snapshot.
                    datosUinterno = CargarCurrentDatosU(datosU.CodigoUsuario);
                    using (PrincipalContext principalcontext = new PrincipalContext(ContextType.Domain, domain, conexion, userAdmin, userPassAdmin))
                    {
                        UserPrincipal user = UserPrincipal.FindByIdentity(principalcontext, IdentityType.SamAccountName, datosU.CodigoUsuario);
                        user.Delete();
                    }
                }
                else
                {
                    if (isLlamadoInterno)
                    {
                        return false;
                    }
                    throw new PrincipalExistsException(string.Format("El usuario no Existe: {0} {1} {2}", datosU.Nombres, datosU.PrimerApellido, datosU.SegundoApellido));
                }
            }
            catch (Exception e)
            {
                errorInterno = true;
                if (!isLlamadoInterno)
                {
                    throw e;
                }
                return false;
            }
            return true;
        }
        /// <summary>
        /// Changes the password through the user's own ChangePassword, which needs the current
        /// password. Only the account code is recorded, so RollBack cannot undo it.
        /// </summary>
        private bool SetPassWord(string codigoU, string oldPWD, string newPWD, bool isInterno)
        {
            try
            {
                errorInterno = false;
                tipoOperacion = TiposOperaciones.CAMBIOPASSWORDUSUARIO;
                datosUinterno = new DatosUsuario();
                datosUinterno.CodigoUsuario = codigoU;
                if (ExisteUsuario(codigoU))
                {
                    using (PrincipalContext principalcontext = new PrincipalContext(ContextType.Domain, domain, conexion, userAdmin, userPassAdmin))
                    {
                        UserPrincipal user = UserPrincipal.FindByIdentity(principalcontext, IdentityType.SamAccountName, datosUinterno.CodigoUsuario);
                        user.ChangePassword(oldPWD, newPWD);
                    }
                }
                else
                {
                    if (isInterno)
                    {
                        return false;
                    }
                    // A missing account is reported with the same user-and-password message, not
                    // as a missing account.
                    throw new PrincipalExistsException("combinacion de usuario y contrasena incorrectos");
                }
            }
            catch (Exception e)
            {
                errorInterno = true;
                if (!isInterno)
                {
                    throw e;
                }
                return false;
            }
            return true;
        }

        /// <summary>
        /// Resets the password with SetPassword, which needs no old password. As with SetPassWord,
        /// only the code is kept, and RollBack returns false for it.
        /// </summary>
        private bool SetpassworGenericoAutomatico(string codigoU, string newPWD, bool isInterno)
        {
            try
            {
                errorInterno = false;
                tipoOperacion = TiposOperaciones.CAMBIOAUTOMATICOPASSWORDUSUARIO;
                datosUinterno = new DatosUsuario();
                datosUinterno.CodigoUsuario = codigoU;
                if (ExisteUsuario(codigoU))
                {
                    using (PrincipalContext principalcontext = new PrincipalContext(ContextType.Domain, domain, conexion, userAdmin, userPassAdmin))
                    {
                        UserPrincipal user = UserPrincipal.FindByIdentity(principalcontext, IdentityType.SamAccountName, datosUinterno.CodigoUsuario);
                        user.SetPassword(newPWD);
                    }
                }
                else
                {
                    if (isInterno)
                    {
                        return false;
                    }
                    throw new PrincipalExistsException(string.Format("El usuario no Existe: {0}", codigoU));
                }
            }
            catch (Exception e)
            {
                errorInterno = true;
                if (!isInterno)
                {
                    // The rethrown exception adds a hint to the original message and carries
                    // e.InnerException as its inner exception.
                    throw new Exception(e.Message + "\n puede volver a generar la contraseña automaticamente una vez corrija el inconveniente que genero este problema", e.InnerException);
                }
                return false;
            }
            return true;

        }

        /// <summary>
        /// For a modification, any empty CodigoUsuario, Nombres, Email or PrimerApellido is filled
        /// from the directory. Example: a request with only CodigoUsuario "jperez" and Email ""
        /// gets the current given name, email and surname. SegundoApellido is never filled.
        /// </summary>
        private void AsignacionDatos(DatosUsuario datosU, bool isCreacion)
        {
            if (!isCreacion)
            {
                DatosUsuario datosUanterior = CargarCurrentDatosU(datosU.CodigoUsuario);
                if (string.IsNullOrEmpty(datosU.CodigoUsuario))
                {
                    datosU.CodigoUsuario = datosUanterior.CodigoUsuario;
                }
                if (string.IsNullOrEmpty(datosU.Nombres))
                {
                    datosU.Nombres = datosUanterior.Nombres;
                }
                if (string.IsNullOrEmpty(datosU.Email))
                {
                    datosU.Email = datosUanterior.Email;
                }
                if (string.IsNullOrEmpty(datosU.PrimerApellido))
                {
                    datosU.PrimerApellido = datosUanterior.PrimerApellido;
                }
            }
            else
            {
                // For a creation, nothing is read from the directory, because the account does not
                // exist yet. Only a missing Grupos collection is replaced with an empty one.
                if (datosU.Grupos == null || datosU.Grupos.grupos == null)
                {
                    datosU.Grupos = new GruposSistema();
                }
            }
        }
        /// <summary>
        /// Reads the account's current values by SamAccountName. It assumes the account exists,
        /// because FindByIdentity returning null would make the next line throw. Every caller
        /// checks ExisteUsuario first.
        /// </summary>
        private DatosUsuario CargarCurrentDatosU(string codigoU)
        {
            DatosUsuario datosU = new DatosUsuario();
            datosU.CodigoUsuario = codigoU;
            using (PrincipalContext principalcontext = new PrincipalContext(ContextType.Domain, domain, conexion, userAdmin, userPassAdmin))
            {
                UserPrincipal user = UserPrincipal.FindByIdentity(principalcontext, IdentityType.SamAccountName, codigoU);
                datosU.CodigoUsuario = user.SamAccountName;
                datosU.Nombres = user.GivenName;
                datosU.Email = user.EmailAddress;
                // Surname was written as both surnames joined, so PrimerApellido here receives the
                // whole stored surname, and SegundoApellido stays unset.
                datosU.PrimerApellido = user.Surname;
                // Enabled is nullable. Only true maps to 0; false or null maps to BLOQUEADO.
                datosU.Bloqueado = user.Enabled == true ? 0 : 1;
            }
            return datosU;
        }
        /// <summary>
        /// Escapes a value for use inside a distinguished name by putting a backslash before the
        /// special characters. A '#' is escaped only at the start, and a space only at the start or
        /// end. Example: "Ventas, Norte" gives "Ventas\, Norte", and " A" gives "\ A". A null value
        /// would throw, but the only caller passes a non-empty string.
        /// </summary>
        private static string EscaparValorDN(string valor)
        {
            StringBuilder sb = new StringBuilder();
            for (int i = 0; i < valor.Length; i++)
            {
                char c = valor[i];
                if (c == ',' || c == '+' || c == '"' || c == '\\' || c == '<' || c == '>' || c == ';' || c == '='
                    || (c == '#' && i == 0) || (c == ' ' && (i == 0 || i == valor.Length - 1)))
                {
                    sb.Append('\\');
                }
                sb.Append(c);
            }
            return sb.ToString();
        }
        /// <summary>
        /// Turns a dotted domain name into a DC path, one component per label, in the same order.
        /// Example: "ventas.local" gives "DC=ventas,DC=local". The comma is left off after the last
        /// label.
        /// </summary>
        private string GetDC(string domainDA)
        {
            string resul = string.Empty;
            string[] dcunidades = domainDA.Split(new char[] { '.' });
            int cantidad = dcunidades.Length;
            for (int i = 0; i < cantidad; i++)
            {
                resul += "DC=" + dcunidades[i];
                if (i != cantidad - 1)
                {
                    resul += ",";
                }
            }
            return resul;

        }
        #endregion
    }

    /// <summary>
    /// Integer codes for the user operations. UsuarioAD stores one of them in tipoOperacion and
    /// switches on it in RollBack. NINGUNA, ROLLBACK and OTRAS sit below the user operations, and
    /// VALIDARDATOS is set apart at 100.
    /// </summary>
    public static class TiposOperaciones
    {
        public const int NINGUNA = -2;
        public const int ROLLBACK = -1;
        public const int OTRAS = 0;
        public const int CREARUSUARIO = 1;
        public const int MODIFICARUSUARIO = 2;
        public const int TRANSFERENCIA = 3;
        public const int RETIRO = 4;
        public const int CAMBIOESTADO = 5;
        public const int BORRAR = 6;
        public const int MODIFICARHORARIO = 7;
        public const int MODIFICARGRUPO = 8;
        public const int CAMBIOPASSWORDUSUARIO = 9;
        public const int CAMBIOAUTOMATICOPASSWORDUSUARIO = 10;
        public const int LISTAR = 11;
        public const int VALIDARDATOS = 100;

        /// <summary>
        /// Maps each code to display text padded with a space on both sides, such as CREARUSUARIO
        /// to " CREAR USUARIO ". Any other value throws instead of returning null.
        /// </summary>
        public static string OperationToString(int tipoOperacion)
        {
            string resul = null;
            switch (tipoOperacion)
            {
                case NINGUNA:
                    resul = " Desconocida ";
                    break;
                case ROLLBACK:
                    resul = " ROLLBACK ";
                    break;
                case OTRAS:
                    resul = " OTRAS ";
                    break;
                case CREARUSUARIO:
                    resul = " CREAR USUARIO ";
                    break;
                case MODIFICARUSUARIO:
                    resul = " MODIFICAR USUARIO ";
                    break;
                case TRANSFERENCIA:
                    resul = " TRANSFERENCIA ";
                    break;
                case RETIRO:
                    resul = " RETIRO ";
                    break;
                case CAMBIOESTADO:
                    resul = " CAMBIO ESTADO ";
                    break;
                case BORRAR:
                    resul = " BORRAR ";
                    break;
                case MODIFICARHORARIO:
                    resul = " MODIFICAR HORARIO ";
                    break;
                case MODIFICARGRUPO:
                    resul = " MODIFICAR GRUPO ";
                    break;
                case CAMBIOPASSWORDUSUARIO:
                    resul = " CAMBIO PASSWORD USUARIO ";
                    break;
                case CAMBIOAUTOMATICOPASSWORDUSUARIO:
                    resul = " CAMBIO AUTOMATICO PASSWORDUSUARIO ";
                    break;
                case LISTAR:
                    resul = " LISTAR ";
                    break;
                case VALIDARDATOS:
                    resul = " VALIDAR DATOS ";
                    break;
                default:
                    throw new Exception("error de programacion"); 
            }

            return resul;
        }
    }
}
