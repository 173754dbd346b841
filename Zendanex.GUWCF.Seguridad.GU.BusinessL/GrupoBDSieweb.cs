namespace Zendanex.GUWCF.Seguridad.GU.BusinessL
{
    using System;
    using System.Configuration;
    using System.Data;
    using System.Data.SqlClient;
    using Zendanex.Servicio.Framework.Data;

    /// <summary>
    /// Clase que maneja los grupos en una bd Sieweb
    /// </summary>
    public class GrupoBDSieweb : IGrupos
    {
        /// <summary>
        /// almacena la cadena de conexcion
        /// </summary>
        private string conexion;

        /// <summary>
        /// almacena el objeto de coneccion
        /// </summary>
        private SqlConnection con;

        /// <summary>
        /// nombre del sistema al que pertenecen los grupos
        /// </summary>
        private string nombreSistema;

        /// <summary>
        /// dataset temporal de los grupos
        /// </summary>
        private DataSet dsGrupos;
        
        /// <summary>
        /// transaccion sql
        /// </summary>
        private SqlTransaction txsql;

        /// <summary>
        /// Constructor de GrupoBDSieweb
        /// </summary>
        /// <param name="nombreSistemaPadre">nombre del sistema al que pertenecen los grupos</param>
        public GrupoBDSieweb(string nombreSistemaPadre)
        {
            // The indexer returns null for a missing connection name, which makes this line throw
            // NullReferenceException before any other setup.
            this.conexion = ConfigurationManager.ConnectionStrings["DBConnectionString"].ConnectionString;
            this.conexion = ZendanexCryptedSqlDatabase.GetConnectionString(this.conexion);
            // One connection is created per instance. Every method without a caller-supplied
            // transaction opens and closes this same object.
            this.con = new SqlConnection(this.conexion);
            this.nombreSistema = nombreSistemaPadre;
        }

        /// <summary>
        /// Modifica los grupos del usuario.
        /// </summary>
        /// <param name="codigoU">codigo de usuario</param>
        /// <param name="gruposU">grupos con la operacion a realizar</param>
        /// <returns>string</returns>
        public string ModificarGrupos(string codigoU, GruposSistema gruposU)
        {
            return this.ModificarGrupos(codigoU, gruposU, null, null);
        }

        /// <summary>
        /// Modifica los grupos del usuario.
        /// </summary>
        /// <param name="codigoU">codigo de usuario</param>
        /// <param name="gruposU">grupos con la operacion a realizar</param>
        /// <param name="conOriginal">conexion</param>
        /// <param name="txsqlOriginal">transaccion sql</param>
        /// <returns>string</returns>
        public string ModificarGrupos(string codigoU, GruposSistema gruposU, SqlConnection conOriginal, SqlTransaction txsqlOriginal)
        {
            GruposSistema gruposAAgregar = new GruposSistema();
            GruposSistema gruposAEliminar = new GruposSistema();

            // The operation code decides the work: 1 adds, -1 removes and 0 is skipped. Any other
            // value throws before any database call, so nothing is changed.
            foreach (GrupoSistema tg in gruposU.grupos)
            {
                switch (tg.tipoOperacion)
                {
                    case GrupoSistema.AGREGAR://insertar
                        gruposAAgregar.AddGrupoSistema(tg);
                        break;
                    case GrupoSistema.ELIMINAR://borrar
                        gruposAEliminar.AddGrupoSistema(tg);
                        break;
                    case GrupoSistema.NADA: //actualizar no es posible
                        break;
                    default:
                        throw new Exception("error de programacion");
                }
            }

            // Removals run before additions. Without a caller's transaction, each call commits on
            // its own, so a failed addition batch does not undo removals already committed.
            string errorB = this.OperacionUsuarioGrupo((int)Util.TipoOperacionG.Eliminar, codigoU, gruposAEliminar, conOriginal, txsqlOriginal);
            // Error texts are concatenated. When both calls return null, the result is an empty
            // string, not null.
            errorB += this.OperacionUsuarioGrupo((int)Util.TipoOperacionG.Agregar, codigoU, gruposAAgregar, conOriginal, txsqlOriginal);

            return errorB;
        }

        /// <summary>
        /// Lista los grupos del sistema o los del usuario.
        /// </summary>
        /// <param name="codigoU">codigo de usuario</param>
        /// <param name="filtroTAG">filtro</param>
        /// <returns>GruposSistema</returns>
        public GruposSistema ListarGrupos(string codigoU, string filtroTAG)
        {
            GruposSistema ret = new GruposSistema();
            this.dsGrupos = new DataSet();

            SqlCommand eSQL;
            string nomCodigo, nomDescripcion;

            // A null or empty user code lists every group of the system instead of one user's
            // groups.
            if (string.IsNullOrEmpty(codigoU))
            {
                eSQL = new SqlCommand("spSelGrupos");
                eSQL.CommandType = CommandType.StoredProcedure;
                eSQL.Connection = this.con;
                eSQL.Parameters.Add("@UsrCriterio", SqlDbType.VarChar, 15).Value = "TODOS";
                eSQL.Parameters.Add("@usrColumna", SqlDbType.VarChar, 30).Value = "GRUdescripcion";
                eSQL.Parameters.Add("@UsrValor", SqlDbType.VarChar, 30).Value = "GRUdescripcion";
                nomCodigo = "GRUcodigo";
                nomDescripcion = "GRUdescripcion";
            }
            else
            {
                eSQL = new SqlCommand("spSeleccionarUsuariosGrupos");
                eSQL.CommandType = CommandType.StoredProcedure;
                eSQL.Connection = this.con;
                eSQL.Parameters.Add("@UsrUsuario", SqlDbType.VarChar, 10).Value = codigoU;
                // The code column name differs by procedure, so it is chosen together with the
                // command and read by name below.
                nomCodigo = "USUGRUgrupo";
                nomDescripcion = "GRUdescripcion";
            }

            try
            {
                this.con.Open();
                eSQL.ExecuteNonQuery();

                SqlDataAdapter da = new SqlDataAdapter(eSQL);
                this.dsGrupos = new DataSet();
                da.Fill(this.dsGrupos, "Grupos");
                // The connection is closed before the rows are turned into objects, so the loop
                // works only on the in-memory DataSet.
                this.con.Close();

                for (int i = 0; i < this.dsGrupos.Tables["Grupos"].Rows.Count; i++)
                {
                    GrupoSistema aux = new GrupoSistema();
                    aux.codigo = this.dsGrupos.Tables["Grupos"].Rows[i][nomCodigo].ToString();
                    aux.descripcion = this.dsGrupos.Tables["Grupos"].Rows[i][nomDescripcion].ToString();
                    // Every group returned is tagged with the system name given to the
                    // constructor.
                    aux.tipoSistema = this.nombreSistema;
                    ret.grupos.Add(aux);
                }
            }
            catch (Exception)
            {
                // The connection is released and the failure reaches the caller, so it is not
                // taken for a user with no groups.
                this.con.Close();
                throw;
            }

            return ret;
        }
        
        /// <summary>
        /// inserta o elimina al usuario de los grupos indicados
        /// </summary>
        /// <param name="operacion">1 -->insertar y -1 borrar</param>
        /// <param name="codigoU">codigo de usuario</param>
        /// <param name="listaGrupos">grupos sobre los que se realiza la operacion</param>
        /// <param name="conOriginal">conexion</param>
        /// <param name="txsqlOriginal">transaccion sql</param>
        /// <returns>string</returns>
        private string OperacionUsuarioGrupo(int operacion, string codigoU, GruposSistema listaGrupos, SqlConnection conOriginal, SqlTransaction txsqlOriginal)
        {
            string errores = null;
            int cont = 0;
            bool transaccionExterna = true;
            SqlTransaction txLocal;
            SqlConnection conLocal;
            // Both the connection and the transaction must be supplied to join the caller's work.
            // In that case the caller alone commits, rolls back and closes.
            if (txsqlOriginal != null && conOriginal != null)
            {
                txLocal = txsqlOriginal;
                conLocal = conOriginal;
            }
            else
            {
                // Otherwise this method opens the shared connection and owns a new transaction.
                // transaccionExterna set to false marks that ownership for the commit, rollback and
                // close below.
                this.con.Open();
                conLocal = this.con;
                this.txsql = this.con.BeginTransaction();
                txLocal = this.txsql;
                transaccionExterna = false;
            }

            try
            {
                // The first failing group ends the loop, so the remaining groups are not
                // attempted. With an owned transaction, the earlier groups in this batch are
                // rolled back as well.
                for (cont = 0; cont < listaGrupos.grupos.Count; cont++)
                {
                    SqlCommand eSQL = null;
                    if (operacion == (int)Util.TipoOperacionG.Agregar)
                    {
                        eSQL = new SqlCommand("spInsUsuarioAgrupo");
                    }

                    if (operacion == (int)Util.TipoOperacionG.Eliminar)
                    {
                        eSQL = new SqlCommand("spDelGUWCFUsuarioGrupos");
                    }

                    // Only 1 or -1 reach here from ModificarGrupos, so a command is always created
                    // at this point.
                    eSQL.CommandType = CommandType.StoredProcedure;
                    eSQL.Connection = conLocal;
                    eSQL.Transaction = txLocal;
                    eSQL.Parameters.Add("@USUGRUusuario", SqlDbType.VarChar, 10).Value = codigoU;
                    // Group codes go to a VarChar(20) parameter and user codes to VarChar(10).
                    eSQL.Parameters.Add("@USUGRUgrupo", SqlDbType.VarChar, 20).Value = listaGrupos.grupos[cont].codigo;

                    eSQL.ExecuteNonQuery();
                }

                if (!transaccionExterna)
                {
                    this.txsql.Commit();
                }
            }
            catch (Exception e)
            {
                if (!transaccionExterna)
                {
                    this.txsql.Rollback();
                }

                Util.Preparar_resultadoOperacion(true, e.Message, this.nombreSistema, codigoU, TiposOperaciones.MODIFICARGRUPO, "grupos");
                // The operation appears as its number, 1 or -1. The group appears through its
                // ToString, and cont points at the group that failed.
                errores += string.Format("No se pudo {0} el usuario: {1} del grupo: {2} debido a: {3} \n", operacion, codigoU, listaGrupos.grupos[cont], e.Message);
            }
            finally
            {
                // The connection is closed only when this method opened it. A caller's connection
                // stays open.
                if (!transaccionExterna)
                {
                    this.txsql.Dispose();
                    this.con.Close();
                }
            }

            return errores;
        }
    }
}
