/*
 * Reads, creates and updates user records, their weekly schedules and their group memberships in a
 * SQL Server database through stored procedures, implementing IUsuario for one system name. All
 * methods share one SqlConnection and one SqlTransaction held in fields. The write methods open
 * the connection, begin the transaction, run their commands and return true while leaving both
 * open, so the caller must finish with Commit or RollBack before any other call opens the
 * connection again. Input for the create, update, state and retirement calls is first merged by
 * AsignacionDatos with the stored row and configured defaults into private fields, which
 * DefComandos and the other commands then read. Read methods open and close the connection around
 * each query and return either a single text value or the rows serialized as DataSet XML.
 */
using System;
using System.Configuration;

using System.Data;
using System.Data.SqlClient;
using PelvoVex.Librerias;
using System.Collections;
using Zendanex.Servicio.Framework.Data;

namespace Zendanex.GUWCF.Seguridad.GU.BusinessL
{
    /// <summary>
    /// Keeps per-call state in fields and shares a single connection, so one instance serves one
    /// operation at a time. The values merged by the last AsignacionDatos call stay in the fields
    /// until the next call.
    /// </summary>
    public class UsuarioBDSieweb : IUsuario
    {
        /// <summary>
        /// The blocked flag uses 0 and 1, and the employee state code is that value as text,
        /// inverted: a blocked user gets "0" and an unblocked one gets "1" (see AsignacionDatos).
        /// </summary>
        const int DESBLOQUEADO = 0;
        const int BLOQUEADO = 1;

        /// <summary>
        /// Values merged by AsignacionDatos from the caller's data, the stored row and
        /// configuration. DefComandos and the state commands read them, so they reflect only the
        /// most recent merge.
        /// </summary>
        string idEmpleado, nombreSistema;
        string codigo, contrasena, contrasenaEncriptada, nombre, apellidos;
        DateTime? caducidad;
        int? cambioContrasena, bloqueado;
        string cambioDias;
        DateTime? fechaIng;
        string puntoServicio, estado, catEstado, area, idCliente, correo;
        int? activar;
        DateTime? fechaInicio, fechaFinal;
        /// <summary>
        /// Filled only when AsignacionDatos runs for a creation; otherwise they keep earlier values
        /// or stay null.
        /// </summary>
        GruposSistema gruposInternosSieweb;
        HorarioUsuario horarioUsuario;
        string conexion;
        /// <summary>
        /// The one transaction and connection shared by every method; txsql is null until a write
        /// method begins a transaction.
        /// </summary>
        SqlTransaction txsql;
        SqlConnection con;

        public UsuarioBDSieweb(string nombreSistemaPadre)
        {
            conexion = ConfigurationManager.ConnectionStrings["DBConnectionString"].ConnectionString;
            // The configured DBConnectionString is passed through
            // ZendanexCryptedSqlDatabase.GetConnectionString before use. The connection is created
            // here, but only the individual methods open it.
            conexion = ZendanexCryptedSqlDatabase.GetConnectionString(conexion);
            con = new SqlConnection(conexion);
            nombreSistema = nombreSistemaPadre;
        }

        public bool CreacionUsuario(DatosUsuario datosU)
        {
            // ExisteUsuario opens and closes the connection itself, so it must run before the
            // transaction begins below. A duplicate code is rejected before anything is written.
            if (ExisteUsuario(datosU.CodigoUsuario))
                throw new Exception(string.Format("El usuario ya existe en la base de datos de SieWeb: {0} {1} {2}", datosU.Nombres, datosU.PrimerApellido, datosU.SegundoApellido));
            // Passing true also merges the schedule and group fields, which the steps after the
            // insert need.
            AsignacionDatos(datosU,true);
            con.Open();
            txsql = con.BeginTransaction();

            // The password is encrypted before DefComandos runs, because DefComandos reads
            // contrasenaEncriptada and sends it in both password parameters.
            cEncriptar enc = new cEncriptar();
            contrasenaEncriptada = enc.Encriptar(contrasena);
            SqlCommand sql = DefComandos(true);
            sql.Connection = con;
            sql.Transaction = txsql;
            sql.ExecuteNonQuery();

            // This runs on the open connection, so the schedule is written inside the same
            // transaction as the user insert. An error text from the schedule or the groups fails
            // the creation, so the caller rolls the insert back.
            string errorCreacion = ModificarHorario(codigo, horarioUsuario);
            if (!string.IsNullOrEmpty(errorCreacion))
                throw new Exception(errorCreacion);

            // Every group is marked with AGREGAR before it is passed on, because a new user
            // has no existing memberships to keep or remove.
            for (int i = 0; i < gruposInternosSieweb.grupos.Count; i++ )
                gruposInternosSieweb.grupos[i].tipoOperacion = GrupoSistema.AGREGAR;

            // Only the groups for this system name are handed on, all of them already marked
            // AGREGAR.
            errorCreacion = ModificarGrupos(codigo, gruposInternosSieweb.GetGruposSistema(nombreSistema));
            if (!string.IsNullOrEmpty(errorCreacion))
                throw new Exception(errorCreacion);

            // Nothing written here is committed by this method; the caller's Commit or RollBack
            // ends the transaction and closes the connection.
            return true;
        }

        public bool ModificacionUsuario(DatosUsuario datosU)
        {
            if (!ExisteUsuario(datosU.CodigoUsuario))
                throw new Exception(string.Format("El usuario no existe en la base de datos de SieWeb: {0} {1} {2}", datosU.Nombres, datosU.PrimerApellido, datosU.SegundoApellido));
            // Passing false means the schedule and groups are neither merged nor written; only the
            // user row changes, through spUpdGUWCFUsuario.
            AsignacionDatos(datosU, false);
            con.Open();
            txsql = con.BeginTransaction();

            SqlCommand sql = DefComandos(false);
            sql.Connection = con;
            sql.Transaction = txsql;
            sql.ExecuteNonQuery();

            return true;
        }

        public bool Transferencia(DatosUsuario datosU)
        {
            // Only opens the connection and begins a transaction, without running any command, so
            // the caller still has to call Commit or RollBack to close the connection.
            con.Open();
            txsql = con.BeginTransaction();
            return true;
        }

        public bool CambiarEstado(DatosUsuario datosU)
        {
            if (!ExisteUsuario(datosU.CodigoUsuario))
                throw new Exception(string.Format("El usuario no existe en la base de datos de SieWeb: {0} {1} {2}", datosU.Nombres, datosU.PrimerApellido, datosU.SegundoApellido));

            // The merge is needed for bloqueado and activar. After it, bloqueado always has a
            // value, and activar holds -1 when neither the input nor the stored data gives one.
            AsignacionDatos(datosU, false);

            con.Open();
            txsql = con.BeginTransaction();
            SqlCommand sql = new SqlCommand("spUpdGUWCFUsuarioEstado");
            sql.CommandType = CommandType.StoredProcedure;
            sql.Parameters.Add("@UsuCodigo", SqlDbType.VarChar, 10).Value = codigo == null ? Convert.DBNull : codigo;
            sql.Parameters.Add("@UsuBloqueado", SqlDbType.Bit).Value = Convert.ToInt16(bloqueado);
            // Only 0 or 1 reach the bit parameter; the -1 marker or any other value is sent as
            // DBNull. Example: activar -1 sends DBNull, and activar 1 sends 1.
            sql.Parameters.Add("@USUdesactivar", SqlDbType.Bit).Value = (activar == 1 || activar == 0) ? Convert.ToInt16(activar) : Convert.DBNull;
            sql.Connection = con;
            sql.Transaction = txsql;
            sql.ExecuteNonQuery();
            return true;
        }

        public bool Retiro(DatosUsuario datosU)
        {
            if (!ExisteUsuario(datosU.CodigoUsuario))
                throw new Exception("el usuario no existe en la base de datos de SieWeb: " + datosU.Nombres + " " + datosU.PrimerApellido + " " + datosU.SegundoApellido);

            AsignacionDatos(datosU, false);
            con.Open();
            txsql = con.BeginTransaction();
            // Sends the merged blocked flag and state. When the caller gives no state, estado
            // falls back to the stored value or to the "estado" setting.
            SqlCommand sql = new SqlCommand("spUpdGUWCFUsuariosRetiro");
            sql.CommandType = CommandType.StoredProcedure;
            sql.Parameters.Add("@UsuCodigo", SqlDbType.VarChar, 10).Value = codigo;
            sql.Parameters.Add("@UsuBloqueado", SqlDbType.Bit).Value = Convert.ToInt16(bloqueado);
            sql.Parameters.Add("@USUestado", SqlDbType.Char, 3).Value = estado == null ? Convert.DBNull : estado;
            sql.Connection = con;
            sql.Transaction = txsql;
            sql.ExecuteNonQuery();
            return true;
        }

        public bool Borrar(DatosUsuario datosU)
        {
            // Deletion is not offered through this class; every call throws NotSupportedException.
            throw new NotSupportedException();
        }

        public bool SetPassWord(string codigoU, string oldPWD, string newPWD)
        {
            // The user check runs before the connection is opened for the transaction. An unknown
            // code gets the same message as a wrong password.
            if (!ExisteUsuario(codigoU))
                throw new Exception("combinacion de usuario y contrasena incorrectos");

            con.Open();
            txsql = con.BeginTransaction();
            SqlCommand sql = new SqlCommand("spUpdClaveUsuario");
            sql.CommandType = CommandType.StoredProcedure;

            sql.Parameters.Add("@Usuario", SqlDbType.VarChar, 10).Value = codigoU;
            // Unlike creation, the old and new passwords go to spUpdClaveUsuario as received,
            // without cEncriptar.
            sql.Parameters.Add("@Nueva", SqlDbType.VarChar, 50).Value = newPWD;
            sql.Parameters.Add("@Anterior", SqlDbType.VarChar, 50).Value = oldPWD;

            sql.Connection = con;
            sql.Transaction = txsql;
            sql.ExecuteNonQuery();
            return true;
        }

        public bool SetPassworGenericoAutomatico(string codigoU, string newPWD)
        {
            // Sets a new password without needing the old one and follows the same contract: the
            // transaction stays open for Commit or RollBack.
            if (!ExisteUsuario(codigoU))
                throw new Exception("el usuario no existe en la base de datos de SieWeb");

            con.Open();
            txsql = con.BeginTransaction();
            SqlCommand sql = new SqlCommand("spUpdGUWCFUsuarioClaveAuto");
            sql.CommandType = CommandType.StoredProcedure;

            sql.Parameters.Add("@Usuario", SqlDbType.VarChar, 10).Value = codigoU;
            sql.Parameters.Add("@Nueva", SqlDbType.VarChar, 50).Value = newPWD;

            sql.Connection = con;
            sql.Transaction = txsql;
            sql.ExecuteNonQuery();
            return true;
        }

        public string ModificarGrupos(string codigoU, GruposSistema gruposU)
        {
            // The existence check runs only when no transaction is open. ExisteUsuario opens the
            // shared connection and would throw on one that CreacionUsuario already opened.
            if (con.State == ConnectionState.Closed)
                if (!ExisteUsuario(codigoU))
                    throw new Exception("el usuario no existe en la base de datos de SieWeb");

            GrupoBDSieweb gSieweb = new GrupoBDSieweb(nombreSistema);
            GruposSistema gNuevos = new GruposSistema();
            // gNuevos holds only the groups that gruposU lists for this system name.
            gNuevos.AddGruposSistema(gruposU.GetGruposSistemaList(nombreSistema));

            // The open connection and transaction are handed over only while a transaction is
            // pending, so the group writes can join it; otherwise nulls are passed.
            // CreacionUsuario treats a non-empty returned text as an error.
            return gSieweb.ModificarGrupos(codigoU, gNuevos, con.State == ConnectionState.Open ? con : null, con.State == ConnectionState.Open ? txsql : null);
        }

        public string ModificarHorario(string codigoU, HorarioUsuario horarioU)
        {
            // isTransaccion stays true when the method joins a transaction begun by the caller. It
            // becomes false only when the method opens its own, and only then does it commit,
            // dispose and close here.
            bool isTransaccion = true;
            try
            {
                if (con.State == ConnectionState.Closed)
                {
                    if (!ExisteUsuario(codigoU))
                        throw new Exception("el usuario no existe en la base de datos de SieWeb");
                    con.Open();
                    txsql = con.BeginTransaction();
                    isTransaccion = false;
                }

                //inicializa comando en la transaccion existente
                SqlCommand sql = new SqlCommand("spDelHorario");
                sql.CommandType = CommandType.StoredProcedure;
                sql.Connection = con;
                sql.Transaction = txsql;
                sql.Parameters.Add("@UsuCodigo", SqlDbType.VarChar, 10).Value = codigoU;
                // All schedule rows for the user are deleted first, and then each entry of
                // horarioU is inserted, so the result is a full replacement. An empty list leaves
                // the user with no schedule rows.
                sql.ExecuteNonQuery();


                for (int i = 0; i < horarioU.horario.Count; i++)
                {
                    sql = new SqlCommand("spInsHorarios");
                    sql.CommandType = CommandType.StoredProcedure;
                    sql.Connection = con;
                    sql.Transaction = txsql;
                    sql.Parameters.Add("@HORUSUusuario", SqlDbType.VarChar, 20).Value = codigoU;
                    // From GetHorarioXdefecto, dia runs from 1 for Lunes to 7 for Domingo. The
                    // hours pass through Convert.ToInt16 into Int parameters, so an entry of 8 to
                    // 17 sends 8 and 17.
                    sql.Parameters.Add("@HORUSUdia", SqlDbType.Char, 1).Value = horarioU.horario[i].dia;
                    sql.Parameters.Add("@HORUSUhorainicial", SqlDbType.Int).Value = Convert.ToInt16(horarioU.horario[i].horaInicio);
                    sql.Parameters.Add("@HORUSUhorafinal", SqlDbType.Int).Value = Convert.ToInt16(horarioU.horario[i].horaFinal);
                    sql.ExecuteNonQuery();
                }

                if (!isTransaccion)
                    txsql.Commit();
            }
            catch (Exception e)
            {
                // Errors are not rethrown. The failure is passed to
                // Util.Preparar_resultadoOperacion and returned as a message string, and the
                // caller decides whether to roll back.
                Util.Preparar_resultadoOperacion(true, e.Message, nombreSistema, codigoU, TiposOperaciones.MODIFICARHORARIO, "HORARIOS");
                return string.Format("No se pudo realizar la operacion de cambio de horario debido a: {0} \n", e.Message);

            }
            finally
            {
                // When the method opened its own transaction and then failed, disposing the
                // uncommitted SqlTransaction rolls its work back before the connection is closed.
                if (!isTransaccion)
                {
                    txsql.Dispose();
                    con.Close();
                }
            }
            // A null result means the schedule was replaced without error.
            return null;
        }

        public GruposSistema ListarGrupos(string codigoU, string filtroTAG)
        {
            // Works through GrupoBDSieweb on its own, without handing over the shared connection
            // or transaction.
            GrupoBDSieweb gSieweb = new GrupoBDSieweb(nombreSistema);
            return gSieweb.ListarGrupos(codigoU, filtroTAG);
        }

        public string GetDatosBasicosU(string codigoU)
        {
            // This is the same query that AsignacionDatos uses to load the stored row: criterion
            // "UsrCodigo" on column "USUcodigo".
            return GetUsuarioDatos("UsrCodigo", codigoU, "USUcodigo");
        }

        public string ListarUsuarios(string criterio, string codigoU, string usrColumna)
        {
            return GetUsuarioDatos(criterio, codigoU, usrColumna);
        }

        public string ListarHorarios(string codigoU)
        {
            // An empty code returns an empty string without querying.
            if (string.IsNullOrEmpty(codigoU))
                return string.Empty;

            SqlCommand sql = new SqlCommand("spSelHorariosXusuario");
            sql.CommandType = CommandType.StoredProcedure;
            sql.Connection = con;
            sql.Parameters.Add("@UsrUsuario", SqlDbType.VarChar, 10).Value = codigoU;

            // Opening the shared connection throws if a write method's transaction is still
            // pending, so reads belong before the write or after Commit or RollBack.
            sql.Connection.Open();
            sql.ExecuteNonQuery();
            SqlDataAdapter da = new SqlDataAdapter(sql);
            sql.Connection.Close();

            DataSet ds = new DataSet();
            // The rows come from Fill, which opens and closes the connection itself because the
            // connection is closed again by then. The result is the DataSet's XML.
            da.Fill(ds);
            return ds.GetXml();
        }

        public bool Commit()
        {
            // Commits, then closes and disposes. It needs a transaction begun by a write method;
            // with txsql still null the call fails.
            txsql.Commit();
            con.Close();
            txsql.Dispose();
            return true;
        }

        public bool RollBack()
        {
            // Undoes everything written since the write method began the transaction, then closes
            // the connection.
            txsql.Rollback();
            con.Close();
            return true;
        }


        public bool ExisteUsuario(string codigoU)
        {
            SqlCommand sqlc = new SqlCommand("spSelExisteUsuario");
            sqlc.CommandType = CommandType.StoredProcedure;
            sqlc.Connection = con;
            // The code is sent in @UsrNombre, and the user exists when spSelExisteUsuario returns
            // at least one row.
            sqlc.Parameters.Add("@UsrNombre", SqlDbType.VarChar, 30).Value = codigoU;

            con.Open();
            sqlc.ExecuteNonQuery();
            SqlDataAdapter da = new SqlDataAdapter(sqlc);
            con.Close();

            DataSet ds = new DataSet();
            da.Fill(ds,"t1");
            if (!(ds.Tables["t1"].Rows.Count > 0))
                return false;
            return true;
        }


        public string GetIdUsuario(string key)
        {
            if (string.IsNullOrEmpty(key))
                return string.Empty;

            SqlCommand sqlc = new SqlCommand("spSelGUWCFUsuarioIdentificacion");
            sqlc.CommandType = CommandType.StoredProcedure;
            sqlc.Connection = con;
            // Looks up the identification for a user code. It returns USUidentificacion from the
            // first row, and an empty key or no rows gives an empty string.
            sqlc.Parameters.Add("@USUCodigo", SqlDbType.VarChar, 20).Value = key;

            con.Open();
            sqlc.ExecuteNonQuery();
            SqlDataAdapter da = new SqlDataAdapter(sqlc);
            con.Close();

            DataSet ds = new DataSet();
            da.Fill(ds,"t1");
            if (!(ds.Tables["t1"].Rows.Count > 0))
                return string.Empty;
            return ds.Tables["t1"].Rows[0]["USUidentificacion"].ToString();
        }



        public string GetCodigoUsuario(string key)
        {
            if (string.IsNullOrEmpty(key))
                return string.Empty;

            SqlCommand sqlc = new SqlCommand("spSelGUWCFUsuarioCodigo");
            sqlc.CommandType = CommandType.StoredProcedure;
            sqlc.Connection = con;
            // The reverse lookup: from an identification to the USUCodigo of the first matching
            // row, with an empty string for an empty key or no rows.
            sqlc.Parameters.Add("@USUIdentificacion", SqlDbType.VarChar, 20).Value = key;

            con.Open();
            sqlc.ExecuteNonQuery();
            SqlDataAdapter da = new SqlDataAdapter(sqlc);
            con.Close();

            DataSet ds = new DataSet();
            da.Fill(ds, "t1");
            if (!(ds.Tables["t1"].Rows.Count > 0))
                return string.Empty;
            return ds.Tables["t1"].Rows[0]["USUCodigo"].ToString();
        }

        //private
        private void AsignacionDatos(DatosUsuario datosU, bool isCreacion)
        {
            // Maps DatosUsuario property names to the column names of the stored row and is passed
            // with that row to Fill. SegundoApellido and the password have no entry.
            Hashtable htuSieweb = new Hashtable();
            htuSieweb.Add("CodigoUsuario", "USUcodigo");
            htuSieweb.Add("IdUsuario", "USUidentificacion");
            htuSieweb.Add("Nombres", "USUnombre");
            htuSieweb.Add("PrimerApellido", "USUapellidos");
            htuSieweb.Add("Caducidad", "USUcaducidad");
            htuSieweb.Add("CambioContrasena", "USUCambioContrasena");
            htuSieweb.Add("Bloqueado", "USUBloqueado");
            htuSieweb.Add("CambioDias", "UsuCambioDias");
            htuSieweb.Add("FechaIngresoEmpleado", "USUFechaIng");
            htuSieweb.Add("PuntoServicio", "Usups");
            htuSieweb.Add("Estado", "USUestado");
            htuSieweb.Add("CatEstado", "USUcatestado");
            htuSieweb.Add("Area", "USUarea");
            htuSieweb.Add("IdCliente", "USUidcliente");
            htuSieweb.Add("Email", "USUcorreo");
            htuSieweb.Add("Activar", "USUdesactivar");
            htuSieweb.Add("FechaInicio", "USUfechaInicioDesactivar");
            htuSieweb.Add("FechaFinal", "USUfechaFinalDesactivar");

            // Reads the stored row by user code. With no row, USUbaseSieweb stays a fresh
            // DatosUsuario, and the configuration defaults below supply its values.
            DataTable dt =  GetDSUsuarioDatos("UsrCodigo", datosU.CodigoUsuario, "USUcodigo");
            DatosUsuario USUbaseSieweb = new DatosUsuario();
            if (dt.Rows.Count > 0)
                USUbaseSieweb.Fill(dt.Rows[0], htuSieweb);

            if (!USUbaseSieweb.Caducidad.HasValue)
                USUbaseSieweb.Caducidad = DateTime.Now.AddDays(Convert.ToInt16(ConfigurationManager.AppSettings["caducidad"]));
            if (!USUbaseSieweb.CambioContrasena.HasValue)
                USUbaseSieweb.CambioContrasena = Convert.ToInt32(ConfigurationManager.AppSettings["cambioContrasena"]);
            if (string.IsNullOrEmpty(USUbaseSieweb.CambioDias))
                USUbaseSieweb.CambioDias = ConfigurationManager.AppSettings["cambioDias"];
            if (string.IsNullOrEmpty(USUbaseSieweb.PuntoServicio))
                USUbaseSieweb.PuntoServicio = ConfigurationManager.AppSettings["puntoServicio"];
            if (string.IsNullOrEmpty(USUbaseSieweb.Estado))
                USUbaseSieweb.Estado = ConfigurationManager.AppSettings["estado"];
            if (string.IsNullOrEmpty(USUbaseSieweb.CatEstado))
                USUbaseSieweb.CatEstado = ConfigurationManager.AppSettings["catEstado"];
            if (string.IsNullOrEmpty(USUbaseSieweb.Area))
                USUbaseSieweb.Area = ConfigurationManager.AppSettings["area"];
            if (string.IsNullOrEmpty(USUbaseSieweb.IdCliente))
                USUbaseSieweb.IdCliente = ConfigurationManager.AppSettings["idCliente"];
            // -1 marks that no activation value was given. DefComandos sends DBNull for it, and
            // CambiarEstado sends DBNull for anything other than 0 or 1.
            if (!USUbaseSieweb.Activar.HasValue)
                USUbaseSieweb.Activar = -1;

            if (!USUbaseSieweb.FechaInicio.HasValue)
                try
                {
                    // A missing setting does not throw, because Convert.ToDateTime of a null
                    // string returns DateTime.MinValue; only text that cannot be parsed falls back
                    // to null.
                    USUbaseSieweb.FechaInicio = Convert.ToDateTime(ConfigurationManager.AppSettings["fechaInicio"]);
                }
                catch { USUbaseSieweb.FechaInicio = null; }
            if (!USUbaseSieweb.FechaFinal.HasValue)
                try
                {
                    USUbaseSieweb.FechaFinal = Convert.ToDateTime(ConfigurationManager.AppSettings["fechaFinal"]);
                }
                catch { USUbaseSieweb.FechaFinal = null; }

            if (USUbaseSieweb.Horario == null || USUbaseSieweb.Horario.horario.Count == 0)
                USUbaseSieweb.Horario = GetHorarioXdefecto();
            // An empty GruposSistema replaces a missing one, so the group lookups in the creation
            // branch below never meet null.
            if (USUbaseSieweb.Grupos == null || USUbaseSieweb.Grupos.grupos.Count == 0)
                USUbaseSieweb.Grupos = new GruposSistema();

            // From here each value takes the caller's input when given and the stored or default
            // value otherwise. Each result is written both to its field and back into datosU, so
            // the caller sees the merged record.
            datosU.IdUsuario = idEmpleado = string.IsNullOrEmpty(datosU.IdUsuario) ? USUbaseSieweb.IdUsuario : datosU.IdUsuario;
            datosU.CodigoUsuario = codigo = string.IsNullOrEmpty(datosU.CodigoUsuario) ? USUbaseSieweb.CodigoUsuario : datosU.CodigoUsuario;
            datosU.Password = contrasena = string.IsNullOrEmpty(datosU.Password) ? USUbaseSieweb.Password : datosU.Password;
            datosU.Nombres = nombre = string.IsNullOrEmpty(datosU.Nombres) ? USUbaseSieweb.Nombres : datosU.Nombres;
            // Apellidos always holds two parts joined by a space, each taken from input or stored
            // data separately. With both parts empty and no stored row the value is " ", not null,
            // so DBNull is never sent for it. The stored value holds both parts, so it is split at
            // its first space and each part falls back to its own stored part.
            string[] apellidosBase = (USUbaseSieweb.PrimerApellido ?? string.Empty).Split(new char[] { ' ' }, 2);
            apellidos = (string.IsNullOrEmpty(datosU.PrimerApellido) ? apellidosBase[0] : datosU.PrimerApellido) + " " + (string.IsNullOrEmpty(datosU.SegundoApellido) ? (apellidosBase.Length > 1 ? apellidosBase[1] : USUbaseSieweb.SegundoApellido) : datosU.SegundoApellido);
            datosU.Caducidad = caducidad = !datosU.Caducidad.HasValue ? USUbaseSieweb.Caducidad : datosU.Caducidad;
            datosU.CambioContrasena = cambioContrasena = !datosU.CambioContrasena.HasValue ? USUbaseSieweb.CambioContrasena : datosU.CambioContrasena;
            // Traced cases: input Bloqueado 0 gives bloqueado 0 and IdEstadoEmpleado "1". No
            // Bloqueado but IdEstadoEmpleado "0" gives bloqueado 1, and any other state text gives
            // 0. With neither given, a stored 0 gives bloqueado 0 and state "1". With nothing
            // stored either, bloqueado becomes 1 and the state is left as it was.
            if (!datosU.Bloqueado.HasValue)
            {
                if (string.IsNullOrEmpty(datosU.IdEstadoEmpleado))
                {
                    bloqueado = USUbaseSieweb.Bloqueado;
                    if (!USUbaseSieweb.Bloqueado.HasValue)
                        datosU.Bloqueado = bloqueado = BLOQUEADO;
                    else
                        if (USUbaseSieweb.Bloqueado == DESBLOQUEADO)
                            datosU.IdEstadoEmpleado = Convert.ToString(BLOQUEADO);
                        else
                            datosU.IdEstadoEmpleado = Convert.ToString(DESBLOQUEADO);
                }
                else
                {
                    if (datosU.IdEstadoEmpleado == Convert.ToString(DESBLOQUEADO))
                        datosU.Bloqueado = bloqueado = BLOQUEADO;
                    else
                        datosU.Bloqueado = bloqueado = DESBLOQUEADO;
                }
            }
            else
            {
                bloqueado = datosU.Bloqueado;
                if (datosU.Bloqueado == DESBLOQUEADO)
                    datosU.IdEstadoEmpleado = Convert.ToString(BLOQUEADO);
                else
                    datosU.IdEstadoEmpleado = Convert.ToString(DESBLOQUEADO);
            }
            // For text fields an empty string from the caller counts as not given, so it cannot
            // clear a stored value.
            datosU.CambioDias = cambioDias = !string.IsNullOrEmpty(datosU.CambioDias) ? datosU.CambioDias : USUbaseSieweb.CambioDias;
            datosU.FechaIngresoEmpleado = fechaIng = !datosU.FechaIngresoEmpleado.HasValue ? USUbaseSieweb.FechaIngresoEmpleado : datosU.FechaIngresoEmpleado;
            datosU.PuntoServicio = puntoServicio = !string.IsNullOrEmpty(datosU.PuntoServicio) ? datosU.PuntoServicio : USUbaseSieweb.PuntoServicio;
            datosU.Estado = estado = !string.IsNullOrEmpty(datosU.Estado) ? datosU.Estado : USUbaseSieweb.Estado;
            datosU.CatEstado = catEstado = !string.IsNullOrEmpty(datosU.CatEstado) ? datosU.CatEstado : USUbaseSieweb.CatEstado;
            datosU.Area = area = !string.IsNullOrEmpty(datosU.Area) ? datosU.Area : USUbaseSieweb.Area;
            datosU.IdCliente = idCliente = !string.IsNullOrEmpty(datosU.IdCliente) ? datosU.IdCliente : USUbaseSieweb.IdCliente;
            datosU.Email = correo = !string.IsNullOrEmpty(datosU.Email) ? datosU.Email : USUbaseSieweb.Email;
            datosU.Activar = activar = !datosU.Activar.HasValue ? USUbaseSieweb.Activar : datosU.Activar;
            datosU.FechaInicio = fechaInicio = !datosU.FechaInicio.HasValue ? USUbaseSieweb.FechaInicio : datosU.FechaInicio;
            datosU.FechaFinal = fechaFinal = !datosU.FechaFinal.HasValue ? USUbaseSieweb.FechaFinal : datosU.FechaFinal;
            // Schedule and groups are merged only on creation. A null or empty schedule or group
            // list from the caller falls back to the stored one, and groups are narrowed to this
            // system name.
            if (isCreacion)
            {
                datosU.Horario = horarioUsuario = (datosU.Horario == null || datosU.Horario.horario == null || datosU.Horario.horario.Count == 0) ? USUbaseSieweb.Horario : datosU.Horario;
                gruposInternosSieweb = new GruposSistema();
                if (datosU.Grupos == null || datosU.Grupos.grupos == null)
                    gruposInternosSieweb.AddGruposSistema(USUbaseSieweb.Grupos.GetGruposSistemaList(nombreSistema));
                else
                    if (datosU.Grupos.grupos.Count == 0)
                        gruposInternosSieweb.AddGruposSistema(USUbaseSieweb.Grupos.GetGruposSistemaList(nombreSistema));
                    else
                        gruposInternosSieweb.AddGruposSistema(datosU.Grupos.GetGruposSistemaList(nombreSistema));
            }
        }

        private string GetUsuarioDatos(string criterio, string codigoU, string usrColumna)
        {
            // Wraps the query result in a DataSet to serialize it as XML for the listing methods.
            DataSet ds = new DataSet();
            ds.Tables.Add(GetDSUsuarioDatos(criterio, codigoU, usrColumna));
            return ds.GetXml();
        }

        private DataTable GetDSUsuarioDatos(string criterio, string codigoU, string usrColumna)
        {
            if (string.IsNullOrEmpty(criterio))
                criterio = "TODOS";
            if (string.IsNullOrEmpty(usrColumna))
                usrColumna = "USUcodigo";
            if (string.IsNullOrEmpty(codigoU))
                codigoU = "%";

            SqlCommand sql = new SqlCommand("spSelGUWCFUsuarios");
            sql.CommandType = CommandType.StoredProcedure;
            sql.Connection = con;
            sql.Parameters.Add("@UsrCriterio", SqlDbType.VarChar, 15).Value = criterio;
            sql.Parameters.Add("@Usucodigo", SqlDbType.VarChar, 30).Value = codigoU;
            sql.Parameters.Add("@usrColumna", SqlDbType.VarChar, 30).Value = usrColumna;

            // Follows the same open-then-Fill pattern as the other reads, so it throws if the
            // shared connection is already open for a transaction.
            sql.Connection.Open();
            sql.ExecuteNonQuery();
            SqlDataAdapter da = new SqlDataAdapter(sql);
            sql.Connection.Close();

            DataSet ds = new DataSet();
            da.Fill(ds, "t1");
            // Copy gives a table that belongs to no DataSet. The table still owned by ds could not
            // be added to the DataSet that GetUsuarioDatos builds.
            return ds.Tables["t1"].Copy();
        }

        private HorarioUsuario GetHorarioXdefecto()
        {
            // Builds the default week from the settings Lunes through Domingo, each written as
            // "start-end" and numbered 1 to 7. Example: "8-17" gives horaInicio 8 and horaFinal
            // 17. A missing setting fails at Split, and any parts after the second are ignored.
            HorarioUsuario horarioU = new HorarioUsuario();

            string horario = ConfigurationManager.AppSettings["Lunes"];
            horarioU.horario.Add(new DiaLaboral { dia = 1, horaInicio = Convert.ToInt16(horario.Split('-')[0]), horaFinal = Convert.ToInt16(horario.Split('-')[1]) });
            horario = ConfigurationManager.AppSettings["Martes"];
            horarioU.horario.Add(new DiaLaboral { dia = 2, horaInicio = Convert.ToInt16(horario.Split('-')[0]), horaFinal = Convert.ToInt16(horario.Split('-')[1]) });
            horario = ConfigurationManager.AppSettings["Miercoles"];
            horarioU.horario.Add(new DiaLaboral { dia = 3, horaInicio = Convert.ToInt16(horario.Split('-')[0]), horaFinal = Convert.ToInt16(horario.Split('-')[1]) });
            horario = ConfigurationManager.AppSettings["Jueves"];
            horarioU.horario.Add(new DiaLaboral { dia = 4, horaInicio = Convert.ToInt16(horario.Split('-')[0]), horaFinal = Convert.ToInt16(horario.Split('-')[1]) });
            horario = ConfigurationManager.AppSettings["Viernes"];
            horarioU.horario.Add(new DiaLaboral { dia = 5, horaInicio = Convert.ToInt16(horario.Split('-')[0]), horaFinal = Convert.ToInt16(horario.Split('-')[1]) });
            horario = ConfigurationManager.AppSettings["Sabado"];
            horarioU.horario.Add(new DiaLaboral { dia = 6, horaInicio = Convert.ToInt16(horario.Split('-')[0]), horaFinal = Convert.ToInt16(horario.Split('-')[1]) });
            horario = ConfigurationManager.AppSettings["Domingo"];
            horarioU.horario.Add(new DiaLaboral { dia = 7, horaInicio = Convert.ToInt16(horario.Split('-')[0]), horaFinal = Convert.ToInt16(horario.Split('-')[1]) });
            return horarioU;
        }

        private SqlCommand DefComandos(bool iscreacion)
        {
            // Chooses insert on creation and update otherwise. No connection or transaction is
            // attached here, so callers set both before executing.
            string spName = iscreacion ? "spInsGUWCFUsuarios" : "spUpdGUWCFUsuario";
            SqlCommand sql = new SqlCommand(spName);
            sql.CommandType = CommandType.StoredProcedure;
            sql.Parameters.Add("@UsuCodigo", SqlDbType.VarChar, 10).Value = codigo == null ? Convert.DBNull : codigo;
            sql.Parameters.Add("@UsuApellidos", SqlDbType.VarChar, 35).Value = apellidos == null ? Convert.DBNull : apellidos;
            sql.Parameters.Add("@UsuCaducidad", SqlDbType.SmallDateTime).Value = !caducidad.HasValue ? Convert.DBNull : caducidad;
            // cambioContrasena and bloqueado are sent without a DBNull check. After
            // AsignacionDatos both have values: bloqueado from the cases traced there, and
            // cambioContrasena at least from the cambioContrasena setting.
            sql.Parameters.Add("@UsuCambioContrasena", SqlDbType.Bit).Value = cambioContrasena;
            sql.Parameters.Add("@UsuBloqueado", SqlDbType.Bit).Value = bloqueado;
            sql.Parameters.Add("@UsuCambioDias", SqlDbType.VarChar, 2).Value = cambioDias == null ? Convert.DBNull : cambioDias;
            sql.Parameters.Add("@UsuPS", SqlDbType.VarChar, 9).Value = puntoServicio == null ? Convert.DBNull : puntoServicio;
            sql.Parameters.Add("@USUestado", SqlDbType.Char, 3).Value = estado == null ? Convert.DBNull : estado;
            sql.Parameters.Add("@USUcatestado", SqlDbType.VarChar, 10).Value = catEstado == null ? Convert.DBNull : catEstado;
            sql.Parameters.Add("@USUarea", SqlDbType.Char, 3).Value = area == null ? Convert.DBNull : area;
            sql.Parameters.Add("@USUidcliente", SqlDbType.VarChar, 30).Value = idCliente == null ? Convert.DBNull : idCliente;
            sql.Parameters.Add("@USUcorreo", SqlDbType.VarChar, 50).Value = correo == null ? Convert.DBNull : correo;
            // Both the -1 marker and a missing value are sent as DBNull.
            sql.Parameters.Add("@USUdesactivar", SqlDbType.Bit).Value = activar == -1 || !activar.HasValue ? Convert.DBNull : activar;
            sql.Parameters.Add("@USUfechaInicioDesactivar", SqlDbType.SmallDateTime).Value = !fechaInicio.HasValue ? Convert.DBNull : fechaInicio;
            sql.Parameters.Add("@USUfechaFinalDesactivar", SqlDbType.SmallDateTime).Value = !fechaFinal.HasValue ? Convert.DBNull : fechaFinal;

            if (iscreacion)
            {
                // Creation sends the encrypted password in both @UsuContrasena and
                // @UsuContrasena2, plus the name and identification. Updates send only the name,
                // under @UsuNombres, so identification and password are not sent.
                sql.Parameters.Add("@UsuContrasena", SqlDbType.VarChar, 50).Value = contrasenaEncriptada == null ? Convert.DBNull : contrasenaEncriptada;
                sql.Parameters.Add("@UsuContrasena2", SqlDbType.VarChar, 50).Value = contrasenaEncriptada == null ? Convert.DBNull : contrasenaEncriptada;
                sql.Parameters.Add("@UsuNombre", SqlDbType.VarChar, 50).Value = nombre == null ? Convert.DBNull : nombre;
                sql.Parameters.Add("@USUidentificacion", SqlDbType.VarChar, 20).Value = idEmpleado == null ? Convert.DBNull : idEmpleado;
            }
            else
            {
                sql.Parameters.Add("@UsuNombres", SqlDbType.VarChar, 50).Value = nombre == null ? Convert.DBNull : nombre;
            }

            return sql;
        }

    }
}
