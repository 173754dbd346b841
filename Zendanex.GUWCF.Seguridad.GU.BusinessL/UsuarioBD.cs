/*
 * Keeps employee user records in SQL Server through stored procedures, behind the IUsuario
 * operations. Each write operation first checks that the user exists, then calls AsignacionDatos
 * to merge the caller's data with the stored row and configured defaults into private fields. It
 * then opens the shared connection, starts a transaction and runs a procedure built from those
 * fields. The transaction is left open until the caller calls Commit or RollBack. Lookups open and
 * close the connection for each call, and several interface members do nothing, return fixed
 * values or throw NotSupportedException.
 */
#region Importes
using System;
using System.ServiceModel;
using System.DirectoryServices;
using System.Configuration;
using PelvoVex.Librerias;
using System.Collections;
using System.Data;
using System.Data.SqlClient;
using System.DirectoryServices.AccountManagement;
using System.ServiceModel.Channels;
using Zendanex.Servicio.Framework.Data;
using Zendanex.Framework.Security.Encryption;


#endregion
namespace Zendanex.GUWCF.Seguridad.GU.BusinessL
{
    /// <summary>
    /// Instance fields carry the merged record from AsignacionDatos to the command builders, and
    /// one connection and transaction are shared by all methods. So one instance handles one write
    /// at a time, ending with Commit or RollBack.
    /// </summary>
    public class UsuarioBD : IUsuario
    {
        #region Propiedades
        /// <summary>
        /// These are compared as the strings "1" and "0" with IdEstadoEmpleado and stored as
        /// numbers in Bloqueado, in inverse pairs: state "1" goes with Bloqueado 0, and any other
        /// state goes with Bloqueado 1.
        /// </summary>
        private const int DESBLOQUEADO = 1;
        private const int BLOQUEADO = 0;
        /// <summary>
        /// These fields hold the resolved record. They are written only by AsignacionDatos and read
        /// by DefComandos, Transferencia, CambiarEstado and Retiro, so AsignacionDatos must run
        /// before any command is built.
        /// </summary>
        private string idEmpleado = null;
        private DateTime? fechaCambio = null;
        private DateTime? fechaRegistro = null;
        private int? tipoRegistro = null;
        private string idEstadoEmpleado = null;
        private DateTime? fechaIngresoEmpleado = null;
        private string cambioCargo = null;
        private string macroProceso = null;
        private string macroProcesoDescripcion = null;
        private string proceso = null;
        private string procesoDescr = null;
        private string subpr = null;
        private string subprDescr = null;
        private string idCargoServ = null;
        private string nombreCargoServ = null;
        private string idPais = null;
        private string idCiudad = null;
        private string cen3 = null;
        private string cen3Descr = null;
        private string empresa = null;
        private string establecimiento = null;
        private string nombre = null;
        private string primerApellido = null;
        private string segundoApellido = null;
        private string direccionEmpleado = null;
        private string telefonoEmpleado = null;
        private string emailEmpleado = null;
        private string codigo = null;

        /// <summary>
        /// Holds the connection string after it has been passed through GetConnectionString in the
        /// constructor.
        /// </summary>
        private string conexion = null;
        /// <summary>
        /// Holds the transaction started by the last write operation, which Commit or RollBack
        /// later ends.
        /// </summary>
        private SqlTransaction txsql = null;
        /// <summary>
        /// Shared by every method. Writes leave it open with a pending transaction, while lookups
        /// open it and expect it to be closed first.
        /// </summary>
        private SqlConnection con = null;

        private string nombreSistema;
        #endregion


        #region Constructores
        /// <summary>
        /// Reads the "DBConnectionString" entry. If that entry is missing, the indexer returns null
        /// and reading ConnectionString throws NullReferenceException. The connection is created
        /// here but not opened.
        /// </summary>
        public UsuarioBD(string nombreSistemaPadre)
        {

            this.conexion = ConfigurationManager.ConnectionStrings["DBConnectionString"].ConnectionString;

            // The configured value is replaced by whatever GetConnectionString returns, and only
            // that result is used to build the connection.
            this.conexion = ZendanexCryptedSqlDatabase.GetConnectionString(this.conexion);


            con = new SqlConnection(this.conexion);
            this.nombreSistema = nombreSistemaPadre;

        }
        #endregion

        #region Implementacion IUsuario

        /// <summary>
        /// Inserts a new user. It throws if the code already exists, and returns true once the
        /// insert procedure has run inside an uncommitted transaction.
        /// </summary>
        public bool CreacionUsuario(DatosUsuario datosU)
        {
            if (this.ExisteUsuario(datosU.CodigoUsuario))
                throw new Exception(string.Format("El usuario ya existe en la base de datos de Empleados: {0} {1} {2}", datosU.Nombres, datosU.PrimerApellido, datosU.SegundoApellido));
            this.AsignacionDatos(datosU, true);
            // ExisteUsuario and AsignacionDatos open and close the connection themselves, so they
            // must finish before it is opened here for the transaction; opening an already open
            // connection throws.
            this.con.Open();
            this.txsql = this.con.BeginTransaction();
            SqlCommand command = this.DefComandos(true);
            command.Connection = this.con;
            command.Transaction = this.txsql;
            // On success the connection stays open and the transaction pending, and nothing is
            // saved until Commit. If this throws, the transaction is still open and the caller
            // should call RollBack.
            command.ExecuteNonQuery();
            return true;
        }

        /// <summary>
        /// Updates an existing user through DefComandos(false), which sends only the parameters
        /// common to insert and update, not the insert-only fields.
        /// </summary>
        public bool ModificacionUsuario(DatosUsuario datosU)
        {
            if (!this.ExisteUsuario(datosU.CodigoUsuario))
                throw new Exception(string.Format("El usuario no existe en la base de datos de empleados: {0} {1} {2}", datosU.Nombres, datosU.PrimerApellido, datosU.SegundoApellido));
            this.AsignacionDatos(datosU, false);
            this.con.Open();
            this.txsql = this.con.BeginTransaction();
            SqlCommand command = this.DefComandos(false);
            command.Connection = this.con;
            command.Transaction = this.txsql;
            command.ExecuteNonQuery();
            return true;
        }

        /// <summary>
        /// Sends the organisational fields (process, subprocess, position, establishment) and the
        /// state of an existing user to the transfer procedure, inside a new pending transaction.
        /// </summary>
        public bool Transferencia(DatosUsuario datosU)
        {
            if (!this.ExisteUsuario(datosU.CodigoUsuario))
                throw new Exception(string.Format("El usuario no existe en la base de datos de empleados: {0} {1} {2}", datosU.Nombres, datosU.PrimerApellido, datosU.SegundoApellido));
            this.AsignacionDatos(datosU, true);
            this.con.Open();
            this.txsql = this.con.BeginTransaction();
            SqlCommand command = new SqlCommand("spUpdGUWCFUsuarioEmpleadoTransferencia");
            command.CommandType = CommandType.StoredProcedure;

            // Fields that are null after the merge are sent as DBNull, and empty strings are sent
            // as they are. The same rule holds for every parameter below.
            command.Parameters.Add("@USUEMPIdEmpleado", SqlDbType.VarChar, 20).Value = this.idEmpleado == null ? Convert.DBNull : this.idEmpleado;
            // Converting to Int16 throws OverflowException for a record type outside
            // -32768..32767, even though the parameter is declared as Int.
            command.Parameters.Add("@USUEMPTipoRegistro", SqlDbType.Int).Value = this.tipoRegistro == null ? Convert.DBNull : Convert.ToInt16(this.tipoRegistro);
            command.Parameters.Add("@USUEMPIdEstadoEmpleado", SqlDbType.VarChar, 1).Value = this.idEstadoEmpleado == null ? Convert.DBNull : this.idEstadoEmpleado;
            command.Parameters.Add("@USUEMPCambioCargo", SqlDbType.VarChar, 1).Value = this.cambioCargo == null ? Convert.DBNull : this.cambioCargo;
            command.Parameters.Add("@USUEMPMacroProceso", SqlDbType.VarChar, 5).Value = this.macroProceso == null ? Convert.DBNull : this.macroProceso;
            command.Parameters.Add("@USUEMPMacroProcesoDescripcion", SqlDbType.VarChar, 30).Value = this.macroProcesoDescripcion == null ? Convert.DBNull : this.macroProcesoDescripcion;
            command.Parameters.Add("@USUEMPProceso", SqlDbType.VarChar, 10).Value = this.proceso == null ? Convert.DBNull : this.proceso;
            command.Parameters.Add("@USUEMPProcesoDescripcion", SqlDbType.VarChar, 30).Value = this.procesoDescr == null ? Convert.DBNull : this.procesoDescr;
            command.Parameters.Add("@USUEMPSubproceso", SqlDbType.VarChar, 5).Value = this.subpr == null ? Convert.DBNull : this.subpr;
            command.Parameters.Add("@USUEMPSubprocesoDescripcion", SqlDbType.VarChar, 30).Value = this.subprDescr == null ? Convert.DBNull : this.subprDescr;
            command.Parameters.Add("@USUEMPIdCargoServ", SqlDbType.VarChar, 6).Value = this.idCargoServ == null ? Convert.DBNull : this.idCargoServ;
            command.Parameters.Add("@USUEMPNombreCargoServ", SqlDbType.VarChar, 30).Value = this.nombreCargoServ == null ? Convert.DBNull : this.nombreCargoServ;
            command.Parameters.Add("@USUEMPEstablecimiento", SqlDbType.VarChar, 12).Value = this.establecimiento == null ? Convert.DBNull : this.establecimiento;

            command.Connection = this.con;
            command.Transaction = this.txsql;
            command.ExecuteNonQuery();
            return true;
        }

        /// <summary>
        /// Sends only the employee id and the resolved state to the state procedure. The state
        /// comes from AsignacionDatos, so a caller that sets Bloqueado gets the inverse state
        /// described at the constants.
        /// </summary>
        public bool CambiarEstado(DatosUsuario datosU)
        {
            if (!this.ExisteUsuario(datosU.CodigoUsuario))
                throw new Exception(string.Format("El usuario no existe en la base de datos de empleados: {0} {1} {2}", datosU.Nombres, datosU.PrimerApellido, datosU.SegundoApellido));

            this.AsignacionDatos(datosU, false);
            this.con.Open();
            this.txsql = this.con.BeginTransaction();
            SqlCommand command = new SqlCommand("spUpdGUWCFUsuarioEmpleadoEstado");
            command.CommandType = CommandType.StoredProcedure;

            command.Parameters.Add("@USUEMPIdEmpleado", SqlDbType.VarChar, 20).Value = this.idEmpleado;
            command.Parameters.Add("@USUEMPIdEstadoEmpleado", SqlDbType.VarChar, 1).Value = this.idEstadoEmpleado;

            command.Connection = this.con;
            command.Transaction = this.txsql;
            command.ExecuteNonQuery();
            return true;
        }

        /// <summary>
        /// Sends the employee id, record type and resolved state to the withdrawal procedure of an
        /// existing user, in a pending transaction.
        /// </summary>
        public bool Retiro(DatosUsuario datosU)
        {
            if (!this.ExisteUsuario(datosU.CodigoUsuario))
                throw new Exception(string.Format("El usuario no existe en la base de datos de empleados: {0} {1} {2}", datosU.Nombres, datosU.PrimerApellido, datosU.SegundoApellido));

            this.AsignacionDatos(datosU, false);
            this.con.Open();
            this.txsql = this.con.BeginTransaction();
            SqlCommand command = new SqlCommand("spUpdGUWCFUsuarioEmpleadoRetiro");
            command.CommandType = CommandType.StoredProcedure;

            command.Parameters.Add("@USUEMPIdEmpleado", SqlDbType.VarChar, 20).Value = this.idEmpleado;
            // After AsignacionDatos, tipoRegistro always has a value, taken from the caller, the
            // stored row, the "tipoRegistro" setting or 0, so no DBNull mapping is applied here.
            command.Parameters.Add("@USUEMPTipoRegistro", SqlDbType.Int).Value = Convert.ToInt16(this.tipoRegistro);
            command.Parameters.Add("@USUEMPIdEstadoEmpleado", SqlDbType.VarChar, 1).Value = this.idEstadoEmpleado;

            command.Connection = this.con;
            command.Transaction = this.txsql;
            command.ExecuteNonQuery();
            return true;
        }

        /// <summary>
        /// Deleting is not offered by this store; any call throws NotSupportedException.
        /// </summary>
        public bool Borrar(DatosUsuario datosU)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Passwords are not handled here, so reading one throws NotSupportedException.
        /// </summary>
        public string GetPassWord(string codigoU)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Reports success without checking or storing anything, so callers always see true.
        /// </summary>
        public bool SetPassWord(string codigoU, string oldPWD, string newPWD)
        {
            /*Para compatibilidad*/
            return true;
        }

        /*Para compatibilidad*/
        public bool SetPassworGenericoAutomatico(string codigoU, string newPWD)
        {
            return true;
        }

        /// <summary>
        /// Schedules are not kept here; it returns null without doing anything.
        /// </summary>
        public string ModificarHorario(string codigoU, HorarioUsuario horarioU)
        {
            /*Para compatibilidad*/
            return null;
        }

        public string ModificarGrupos(string codigoU, GruposSistema gruposU)
        {
            /*Para compatibilidad*/
            return null;
        }

        /// <summary>
        /// Returns a new, empty GruposSistema whatever the code and filter are.
        /// </summary>
        public GruposSistema ListarGrupos(string codigoU, string filtroTAG)
        {
            /*Para compatibilidad*/
            return new GruposSistema();
        }

        /// <summary>
        /// Listing users is not offered here and throws NotSupportedException.
        /// </summary>
        public string ListarUsuarios(string criterio, string codigoU, string usrColumna)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Returns the stored row for the code as DataSet XML, or an empty DataSet's XML when the
        /// code is null or empty.
        /// </summary>
        public string GetDatosBasicosU(string codigoU)
        {
            return this.GetUsuarioDatos(codigoU);
        }

        public string ListarHorarios(string codigoU)
        {
            /*Para compatibilidad*/
            return null;
        }

        /// <summary>
        /// Returns true when the existence procedure returns at least one row for the code, which
        /// is sent as VarChar(10). It opens the shared connection, so it must not be called while a
        /// write transaction is still open.
        /// </summary>
        public bool ExisteUsuario(string codigoU)
        {

            SqlCommand selCommand = new SqlCommand("spSelGUWCFUsuarioEmpleadoExiste");
            selCommand.CommandType = CommandType.StoredProcedure;
            selCommand.Connection = this.con;
            selCommand.Parameters.Add("@USUEMPCodigoEmpleado", SqlDbType.VarChar, 10).Value = codigoU;
            selCommand.Connection.Open();
            selCommand.ExecuteNonQuery();
            // The adapter runs the procedure again when Fill is called. Because the connection was
            // closed on the line before, Fill opens and closes it itself, and only those Fill
            // results decide the answer.
            SqlDataAdapter da = new SqlDataAdapter(selCommand);
            selCommand.Connection.Close();
            DataSet ds = new DataSet();
            da.Fill(ds, "t1");
            if (ds.Tables["t1"].Rows.Count > 0)
            {
                return true;
            }
            else return false;
        }

        /// <summary>
        /// Maps an employee code to its USUEMPIdEmpleado from the first returned row. A null or
        /// empty key, or no row, gives string.Empty.
        /// </summary>
        public string GetIdUsuario(string key)
        {
            if (!string.IsNullOrEmpty(key))
            {

                SqlCommand selCommand = new SqlCommand("spSelGUWCFUsuarioEmpleadoIdentificacion");
                selCommand.CommandType = CommandType.StoredProcedure;
                selCommand.Connection = this.con;
                selCommand.Parameters.Add("@USUEMPCodigoEmpleado", SqlDbType.VarChar, 20).Value = key;
                selCommand.Connection.Open();
                selCommand.ExecuteNonQuery();
                SqlDataAdapter da = new SqlDataAdapter(selCommand);
                selCommand.Connection.Close();
                DataSet ds = new DataSet();
                da.Fill(ds, "t1");
                if (ds.Tables["t1"].Rows.Count > 0)
                {
                    return ds.Tables["t1"].Rows[0]["USUEMPIdEmpleado"].ToString();
                }
                else return string.Empty;
            }
            else return string.Empty;
        }

        /// <summary>
        /// The reverse lookup: it maps an employee id to USUEMPCodigoEmpleado from the first row,
        /// and gives string.Empty for an empty key or no match.
        /// </summary>
        public string GetCodigoUsuario(string key)
        {
            if (!string.IsNullOrEmpty(key))
            {
                // The connection is opened before the command is built, unlike the other lookups,
                // but it is closed again before Fill, so Fill opens and closes it on its own.
                this.con.Open();
                SqlCommand selCommand = new SqlCommand("spSelGUWCFUsuarioEmpleadoCodigo");
                selCommand.Parameters.Add("@USUEMPIdEmpleado", SqlDbType.VarChar, 20).Value = key;
                selCommand.CommandType = CommandType.StoredProcedure;
                selCommand.Connection = this.con;
                selCommand.ExecuteNonQuery();
                SqlDataAdapter da = new SqlDataAdapter(selCommand);
                this.con.Close();
                DataSet ds = new DataSet();
                da.Fill(ds, "t1");
                if (ds.Tables["t1"].Rows.Count > 0)
                {
                    return ds.Tables["t1"].Rows[0]["USUEMPCodigoEmpleado"].ToString();
                }
                else return string.Empty;
            }
            else return string.Empty;
            
        }

        /// <summary>
        /// Ends a write begun by CreacionUsuario, ModificacionUsuario, Transferencia, CambiarEstado
        /// or Retiro. It commits, closes the connection, then disposes the transaction, and returns
        /// true in every case.
        /// </summary>
        public bool Commit()
        {
            // A closed connection means no write is pending, so the call does nothing and still
            // returns true.
            if (this.con.State != ConnectionState.Closed)
            {
                this.txsql.Commit();
                this.con.Close();
                // txsql keeps pointing to the disposed transaction until the next write replaces
                // it.
                this.txsql.Dispose();
            }

            return true;
        }

        /// <summary>
        /// Undoes the pending write and closes the connection. Like Commit, it does nothing when
        /// the connection is already closed and always returns true.
        /// </summary>
        public bool RollBack()
        {
            if (this.con.State != ConnectionState.Closed)
            {
                txsql.Rollback();
                con.Close();
                this.txsql.Dispose();
            }

            return true;
        }
        #endregion

        #region Metodos de Apoyo

        /// <summary>
        /// Wraps the user's table in a fresh DataSet so it can be returned as XML text.
        /// </summary>
        private string GetUsuarioDatos(string codigoU)
        {
            DataSet ds = new DataSet();
            ds.Tables.Add(this.GetDSUsuarioDatos(codigoU));
            return ds.GetXml();
        }

        /// <summary>
        /// Returns the stored row or rows for a code as a standalone table. A null or empty code
        /// returns an empty table without touching the database.
        /// </summary>
        private DataTable GetDSUsuarioDatos(string codigoU)
        {
            if (string.IsNullOrEmpty(codigoU))
            { return new DataTable(); }

            SqlCommand selCommand = new SqlCommand("spSelGUWCFUsuarioEmpleado");
            selCommand.CommandType = CommandType.StoredProcedure;
            selCommand.Connection = con;
            selCommand.Parameters.Add("@USUEMPCodigoEmpleado", SqlDbType.VarChar, 10).Value = codigoU;
            selCommand.Connection.Open();
            selCommand.ExecuteNonQuery();
            SqlDataAdapter da = new SqlDataAdapter(selCommand);
            selCommand.Connection.Close();
            DataSet ds = new DataSet();
            da.Fill(ds, "t1");

            // A DataTable can belong to only one DataSet, and this one belongs to ds. The copy is
            // detached, so GetUsuarioDatos can add it to its own DataSet without an
            // ArgumentException.
            return ds.Tables["t1"].Copy();
        }

        /// <summary>
        /// Resolves every field as: the caller's value, else the stored value, else a configured
        /// default. Each result is written both into datosU and into the private fields the
        /// commands read.
        /// </summary>
        private void AsignacionDatos(DatosUsuario datosU, bool isCreacion)
        {
            // Pairs each DatosUsuario property name with its column in the stored row, and is
            // passed with that row to d.Fill.
            Hashtable datosUsuario = new Hashtable();
            datosUsuario.Add("IdUsuario", "USUEMPIdEmpleado");
            datosUsuario.Add("FechaCambio", "USUEMPFechaCambio");
            datosUsuario.Add("FechaRegistro", "USUEMPFechaRegistro");
            datosUsuario.Add("TipoRegistro", "USUEMPTipoRegistro");
            datosUsuario.Add("IdEstadoEmpleado", "USUEMPIdEstadoEmpleado");
            datosUsuario.Add("FechaIngresoEmpleado", "USUEMPFechaIngresoEmpleado");
            datosUsuario.Add("CambioCargo", "USUEMPCambioCargo");
            datosUsuario.Add("MacroProceso", "USUEMPMacroProceso");
            datosUsuario.Add("MacroProcesoDescr", "USUEMPMacroProcesoDescripcion");
            datosUsuario.Add("Proceso", "USUEMPProceso");
            datosUsuario.Add("ProcesoDescr", "USUEMPProcesoDescripcion");
            datosUsuario.Add("Subpr", "USUEMPSubproceso");
            datosUsuario.Add("SubprDescr", "USUEMPSubprocesoDescripcion");
            datosUsuario.Add("IdCargoServ", "USUEMPIdCargoServ");
            datosUsuario.Add("NombreCargoServ", "USUEMPNombreCargoServ");
            datosUsuario.Add("IdPais", "USUEMPIdPais");
            datosUsuario.Add("IdCiudad", "USUEMPIdCiudad");
            datosUsuario.Add("Cen3", "USUEMPCentroCosto");
            datosUsuario.Add("Cen3Descr", "USUEMPCentroCostoDescripcion");
            datosUsuario.Add("Empresa", "USUEMPEmpresa");
            datosUsuario.Add("Establecimiento", "USUEMPEstablecimiento");
            datosUsuario.Add("Nombres", "USUEMPNombre");
            datosUsuario.Add("PrimerApellido", "USUEMPPrimerApellido");
            datosUsuario.Add("SegundoApellido", "USUEMPSegundoApellido");
            datosUsuario.Add("DireccionEmpleado", "USUEMPDireccionEmpleado");
            datosUsuario.Add("TelefonoEmpleado", "USUEMPTelefonoEmpleado");
            datosUsuario.Add("Email", "USUEMPEmailEmpleado");

            // For an unknown or empty code the table has no rows, so d keeps the values of a new
            // DatosUsuario and only the defaults below apply.
            DataTable ds = this.GetDSUsuarioDatos(datosU.CodigoUsuario);
            DatosUsuario d = new DatosUsuario();

            if (ds.Rows.Count > 0)
            {
                d.Fill(ds.Rows[0], datosUsuario);
            }

            // Defaults fill only the gaps in the stored record, d, and never override the caller.
            // For example, with no stored TipoRegistro, no caller value and the setting
            // "tipoRegistro" = "2", the record type sent is 2.
            if (!d.FechaRegistro.HasValue)
            { d.FechaRegistro = DateTime.Now; }

            // A missing "tipoRegistro" key gives 0 through Convert.ToInt32(null), and a
            // non-numeric value throws FormatException before any write starts.
            if (!d.TipoRegistro.HasValue)
            { d.TipoRegistro = Convert.ToInt32(ConfigurationManager.AppSettings["tipoRegistro"]); }

            if (string.IsNullOrEmpty(d.IdEstadoEmpleado))
            { d.IdEstadoEmpleado = ConfigurationManager.AppSettings["idEstadoEmpleado"]; }

            if (string.IsNullOrEmpty(d.CambioCargo))
            { d.CambioCargo = ConfigurationManager.AppSettings["cambioCargo"]; }

            if (string.IsNullOrEmpty(d.MacroProceso))
            { d.MacroProceso = ConfigurationManager.AppSettings["macroProceso"]; }

            if (string.IsNullOrEmpty(d.MacroProcesoDescr))
            { d.MacroProcesoDescr = ConfigurationManager.AppSettings["macroProcesoDescr"]; }

            if (string.IsNullOrEmpty(d.Proceso))
            { d.Proceso = ConfigurationManager.AppSettings["proceso"]; }

            if (string.IsNullOrEmpty(d.ProcesoDescr))
            { d.ProcesoDescr = ConfigurationManager.AppSettings["procesoDescr"]; }

            if (string.IsNullOrEmpty(d.Subpr))
            { d.Subpr = ConfigurationManager.AppSettings["subpr"]; }

            if (string.IsNullOrEmpty(d.SubprDescr))
            { d.SubprDescr = ConfigurationManager.AppSettings["subprDescr"]; }

            if (string.IsNullOrEmpty(d.IdCargoServ))
            { d.IdCargoServ = ConfigurationManager.AppSettings["idCargoServ"]; }

            if (string.IsNullOrEmpty(d.NombreCargoServ))
            { d.NombreCargoServ = ConfigurationManager.AppSettings["nombreCargoServ"]; }

            if (string.IsNullOrEmpty(d.IdPais))
            { d.IdPais = ConfigurationManager.AppSettings["idPais"]; }

            if (string.IsNullOrEmpty(d.IdCiudad))
            { d.IdCiudad = ConfigurationManager.AppSettings["idCiudad"]; }

            if (string.IsNullOrEmpty(d.Cen3))
            { d.Cen3 = ConfigurationManager.AppSettings["cen3"]; }

            if (string.IsNullOrEmpty(d.Cen3Descr))
            { d.Cen3Descr = ConfigurationManager.AppSettings["cen3Descr"]; }

            if (string.IsNullOrEmpty(d.Empresa))
            { d.Empresa = ConfigurationManager.AppSettings["empresa"]; }

            if (string.IsNullOrEmpty(d.Establecimiento))
            { d.Establecimiento = ConfigurationManager.AppSettings["establecimiento"]; }

            if (string.IsNullOrEmpty(d.DireccionEmpleado))
            { d.DireccionEmpleado = ConfigurationManager.AppSettings["direccionEmpleado"]; }

            if (string.IsNullOrEmpty(d.TelefonoEmpleado))
            { d.TelefonoEmpleado = ConfigurationManager.AppSettings["telefonoEmpleado"]; }

            // Code, id and both dates use the caller's value when present. FechaRegistro falls
            // back to d, which is never empty after the default above, so it ends up as the stored
            // date or the current time.
            datosU.CodigoUsuario = this.codigo = string.IsNullOrEmpty(datosU.CodigoUsuario) ? d.CodigoUsuario : datosU.CodigoUsuario;
            datosU.IdUsuario = this.idEmpleado = string.IsNullOrEmpty(datosU.IdUsuario) ? d.IdUsuario : datosU.IdUsuario;
            datosU.FechaCambio = this.fechaCambio = datosU.FechaCambio == null ? d.FechaCambio : datosU.FechaCambio;
            datosU.FechaRegistro = this.fechaRegistro = datosU.FechaRegistro == null ? d.FechaRegistro : datosU.FechaRegistro;
            datosU.TipoRegistro = this.tipoRegistro = datosU.TipoRegistro == null ? d.TipoRegistro : datosU.TipoRegistro;

            // Decides the state and Bloqueado together. If the caller gave no Bloqueado, it is
            // derived from the caller's state or, failing that, from the stored or defaulted
            // state. If the caller gave Bloqueado, the state is derived from it.
            if (datosU.Bloqueado == null)
            {
                if (string.IsNullOrEmpty(datosU.IdEstadoEmpleado))
                {
                    // The stored or defaulted state is the one sent, not a value left from an
                    // earlier call.
                    this.idEstadoEmpleado = d.IdEstadoEmpleado;
                    if (!string.IsNullOrEmpty(d.IdEstadoEmpleado))
                    {
                        // Example: stored state "1" with no caller state gives Bloqueado 0, and
                        // stored "2" gives Bloqueado 1. In this branch datosU.IdEstadoEmpleado
                        // itself is left empty.
                        if (d.IdEstadoEmpleado == Convert.ToString(UsuarioBD.DESBLOQUEADO))
                        { datosU.Bloqueado = UsuarioBD.BLOQUEADO; }
                        else { datosU.Bloqueado = UsuarioBD.DESBLOQUEADO; }

                    }
                    else
                    {
                        // When neither the caller, the row nor the configuration has a state,
                        // Bloqueado becomes 0 and the state sent is whatever empty value d holds.
                        datosU.Bloqueado = UsuarioBD.BLOQUEADO;
                    }
                }
                else
                {
                    this.idEstadoEmpleado = datosU.IdEstadoEmpleado;
                    // The caller's state is kept as given, and only Bloqueado is derived from it,
                    // with the same "1" to 0 rule.
                    if (datosU.IdEstadoEmpleado == Convert.ToString(UsuarioBD.DESBLOQUEADO))
                    { datosU.Bloqueado = UsuarioBD.BLOQUEADO; }
                    else { datosU.Bloqueado = UsuarioBD.DESBLOQUEADO; }
                }
            }
            else
            {
                // Example: Bloqueado 1 gives state "0" and Bloqueado 0 gives state "1". Any other
                // number also gives "1". The caller's own IdEstadoEmpleado is overwritten in this
                // branch.
                if (datosU.Bloqueado == UsuarioBD.DESBLOQUEADO)
                {
                    datosU.IdEstadoEmpleado = this.idEstadoEmpleado = Convert.ToString(UsuarioBD.BLOQUEADO);
                }
                else
                {
                    datosU.IdEstadoEmpleado = this.idEstadoEmpleado = Convert.ToString(UsuarioBD.DESBLOQUEADO);
                }

            }

            // Names, surnames, email and entry date have no configured default, so they stay null
            // when neither the caller nor the stored row has them, and are sent as DBNull.
            datosU.FechaIngresoEmpleado = this.fechaIngresoEmpleado = (datosU.FechaIngresoEmpleado == null ? d.FechaIngresoEmpleado : datosU.FechaIngresoEmpleado);
            datosU.CambioCargo = this.cambioCargo = string.IsNullOrEmpty(datosU.CambioCargo) ? d.CambioCargo : datosU.CambioCargo;
            datosU.MacroProceso = this.macroProceso = string.IsNullOrEmpty(datosU.MacroProceso) ? d.MacroProceso : datosU.MacroProceso;
            datosU.MacroProcesoDescr = this.macroProcesoDescripcion = string.IsNullOrEmpty(datosU.MacroProcesoDescr) ? d.MacroProcesoDescr : datosU.MacroProcesoDescr;
            datosU.Proceso = this.proceso = string.IsNullOrEmpty(datosU.Proceso) ? d.Proceso : datosU.Proceso;
            datosU.ProcesoDescr = this.procesoDescr = string.IsNullOrEmpty(datosU.ProcesoDescr) ? d.ProcesoDescr : datosU.ProcesoDescr;
            datosU.Subpr = this.subpr = string.IsNullOrEmpty(datosU.Subpr) ? d.Subpr : datosU.Subpr;
            datosU.SubprDescr = this.subprDescr = string.IsNullOrEmpty(datosU.SubprDescr) ? d.SubprDescr : datosU.SubprDescr;
            datosU.IdCargoServ = this.idCargoServ = string.IsNullOrEmpty(datosU.IdCargoServ) ? d.IdCargoServ : datosU.IdCargoServ;
            datosU.NombreCargoServ = this.nombreCargoServ = string.IsNullOrEmpty(datosU.NombreCargoServ) ? d.NombreCargoServ : datosU.NombreCargoServ;
            datosU.IdPais = this.idPais = string.IsNullOrEmpty(datosU.IdPais) ? d.IdPais : datosU.IdPais;
            datosU.IdCiudad = this.idCiudad = string.IsNullOrEmpty(datosU.IdCiudad) ? d.IdCiudad : datosU.IdCiudad;
            datosU.Cen3 = this.cen3 = string.IsNullOrEmpty(datosU.Cen3) ? d.Cen3 : datosU.Cen3;
            datosU.Cen3Descr = this.cen3Descr = string.IsNullOrEmpty(datosU.Cen3Descr) ? d.Cen3Descr : datosU.Cen3Descr;
            datosU.Empresa = this.empresa = string.IsNullOrEmpty(datosU.Empresa) ? d.Empresa : datosU.Empresa;
            datosU.Establecimiento = this.establecimiento = string.IsNullOrEmpty(datosU.Establecimiento) ? d.Establecimiento : datosU.Establecimiento;
            datosU.Nombres = this.nombre = string.IsNullOrEmpty(datosU.Nombres) ? d.Nombres : datosU.Nombres;
            datosU.PrimerApellido = this.primerApellido = string.IsNullOrEmpty(datosU.PrimerApellido) ? d.PrimerApellido : datosU.PrimerApellido;
            datosU.SegundoApellido = this.segundoApellido = string.IsNullOrEmpty(datosU.SegundoApellido) ? d.SegundoApellido : datosU.SegundoApellido;
            datosU.DireccionEmpleado = this.direccionEmpleado = string.IsNullOrEmpty(datosU.DireccionEmpleado) ? d.DireccionEmpleado : datosU.DireccionEmpleado;
            datosU.TelefonoEmpleado = this.telefonoEmpleado = string.IsNullOrEmpty(datosU.TelefonoEmpleado) ? d.TelefonoEmpleado : datosU.TelefonoEmpleado;
            datosU.Email = this.emailEmpleado = string.IsNullOrEmpty(datosU.Email) ? d.Email : datosU.Email;

        }

        /// <summary>
        /// Builds the insert or update procedure from the resolved fields, without a connection or
        /// transaction. Callers attach those before running it.
        /// </summary>
        private SqlCommand DefComandos(bool iscreacion)
        {
            // The flag only chooses the procedure name and whether the insert-only parameters
            // below are added.
            string nomproc = iscreacion ? "spInsGUWCFUsuarioEmpleado" : "spUpdGUWCFUsuarioEmpleado";
            SqlCommand command = new SqlCommand(nomproc);
            command.CommandType = CommandType.StoredProcedure;

            command.Parameters.Add("@USUEMPIdEmpleado", SqlDbType.VarChar, 20).Value = this.idEmpleado == null ? Convert.DBNull : this.idEmpleado;
            command.Parameters.Add("@USUEMPTipoRegistro", SqlDbType.Int).Value = this.tipoRegistro == null ? Convert.DBNull : Convert.ToInt16(this.tipoRegistro);
            command.Parameters.Add("@USUEMPIdEstadoEmpleado", SqlDbType.VarChar, 1).Value = this.idEstadoEmpleado == null ? Convert.DBNull : this.idEstadoEmpleado;
            command.Parameters.Add("@USUEMPCambioCargo", SqlDbType.VarChar, 1).Value = this.cambioCargo == null ? Convert.DBNull : this.cambioCargo;
            command.Parameters.Add("@USUEMPIdPais", SqlDbType.VarChar, 3).Value = this.idPais == null ? Convert.DBNull : this.idPais;
            command.Parameters.Add("@USUEMPIdCiudad", SqlDbType.VarChar, 30).Value = this.idCiudad == null ? Convert.DBNull : this.idCiudad;
            command.Parameters.Add("@USUEMPEmpresa", SqlDbType.VarChar, 10).Value = this.empresa == null ? Convert.DBNull : this.empresa;
            command.Parameters.Add("@USUEMPEstablecimiento", SqlDbType.VarChar, 12).Value = this.establecimiento == null ? Convert.DBNull : this.establecimiento;
            command.Parameters.Add("@USUEMPNombre", SqlDbType.VarChar, 30).Value = this.nombre == null ? Convert.DBNull : this.nombre;
            command.Parameters.Add("@USUEMPPrimerApellido", SqlDbType.VarChar, 30).Value = this.primerApellido == null ? Convert.DBNull : this.primerApellido;
            command.Parameters.Add("@USUEMPSegundoApellido", SqlDbType.VarChar, 30).Value = this.segundoApellido == null ? Convert.DBNull : this.segundoApellido;
            command.Parameters.Add("@USUEMPDireccionEmpleado", SqlDbType.VarChar, 55).Value = this.direccionEmpleado == null ? Convert.DBNull : this.direccionEmpleado;
            command.Parameters.Add("@USUEMPTelefonoEmpleado", SqlDbType.VarChar, 24).Value = this.telefonoEmpleado == null ? Convert.DBNull : this.telefonoEmpleado;
            command.Parameters.Add("@USUEMPEmailEmpleado", SqlDbType.VarChar, 70).Value = this.emailEmpleado == null ? Convert.DBNull : this.emailEmpleado;

            // Only the insert procedure gets the dates, process, position, cost centre and
            // employee code. The update procedure receives none of these, so ModificacionUsuario
            // cannot send them.
            if (iscreacion)
            {
                command.Parameters.Add("@USUEMPFechaCambio", SqlDbType.DateTime).Value = this.fechaCambio == null ? Convert.DBNull : Convert.ToDateTime(this.fechaCambio);
                command.Parameters.Add("@USUEMPMacroProceso", SqlDbType.VarChar, 5).Value = this.macroProceso == null ? Convert.DBNull : this.macroProceso;
                command.Parameters.Add("@USUEMPMacroProcesoDescripcion", SqlDbType.VarChar, 30).Value = this.macroProcesoDescripcion == null ? Convert.DBNull : this.macroProcesoDescripcion;
                command.Parameters.Add("@USUEMPProceso", SqlDbType.VarChar, 10).Value = this.proceso == null ? Convert.DBNull : this.proceso;
                command.Parameters.Add("@USUEMPProcesoDescripcion", SqlDbType.VarChar, 30).Value = this.procesoDescr == null ? Convert.DBNull : this.procesoDescr;
                command.Parameters.Add("@USUEMPSubproceso", SqlDbType.VarChar, 5).Value = this.subpr == null ? Convert.DBNull : this.subpr;
                command.Parameters.Add("@USUEMPSubprocesoDescripcion", SqlDbType.VarChar, 30).Value = this.subprDescr == null ? Convert.DBNull : this.subprDescr;
                command.Parameters.Add("@USUEMPIdCargoServ", SqlDbType.VarChar, 6).Value = this.idCargoServ == null ? Convert.DBNull : this.idCargoServ;
                command.Parameters.Add("@USUEMPNombreCargoServ", SqlDbType.VarChar, 30).Value = this.nombreCargoServ == null ? Convert.DBNull : this.nombreCargoServ;
                command.Parameters.Add("@USUEMPCentroCosto", SqlDbType.VarChar, 12).Value = this.cen3 == null ? Convert.DBNull : this.cen3 ;
                command.Parameters.Add("@USUEMPCentroCostoDescripcion", SqlDbType.VarChar, 30).Value = this.cen3Descr == null ? Convert.DBNull : this.cen3Descr ;
                command.Parameters.Add("@USUEMPFechaRegistro", SqlDbType.DateTime).Value = this.fechaRegistro == null ? Convert.DBNull : Convert.ToDateTime(this.fechaRegistro);
                command.Parameters.Add("@USUEMPFechaIngresoEmpleado", SqlDbType.DateTime).Value = this.fechaIngresoEmpleado == null ? Convert.DBNull : Convert.ToDateTime(this.fechaIngresoEmpleado);
                // The code is sent as VarChar(10), the same size the existence and read procedures
                // use for it.
                command.Parameters.Add("@USUEMPCodigoEmpleado", SqlDbType.VarChar, 10).Value = this.codigo == null ? Convert.DBNull : this.codigo;
            }

            return command;
        }
        
        #endregion
    }
}
