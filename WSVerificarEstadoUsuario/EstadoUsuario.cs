using System;
using System.Data;
using System.Data.SqlClient;

namespace WSVerificarEstadoUsuario
{
    /// <summary>
    /// Verificacion del estado de bloqueo de los usuarios de SIEWEB con desactivacion programada.
    /// </summary>
    public class EstadoUsuario
    {
        #region Metodos publicos

        /// <summary>
        /// Bloquea a los usuarios cuya ventana de desactivacion contiene la hora actual, y desbloquea
        /// y limpia la programacion de aquellos cuya ventana ya termino. Un error se lanza a quien
        /// llama, que lo registra.
        /// </summary>
        public void estado()
        {
            using (SqlConnection con = new SqlConnection(Properties.Settings.Default.strDB))
            {
                SqlCommand sql = new SqlCommand("spUpdVerificarEstadoUsuario", con);
                sql.CommandType = CommandType.StoredProcedure;
                sql.Parameters.Add("@FechaActual", SqlDbType.DateTime).Value = DateTime.Now;
                con.Open();
                sql.ExecuteNonQuery();
            }
        }

        #endregion
    }
}
