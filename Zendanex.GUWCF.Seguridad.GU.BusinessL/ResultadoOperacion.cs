/*
 * Collects per-system messages for one request, with a success flag that can only fall from true
 * to false until Clear resets it. ToXMLstring renders the messages as rows of a "Mensajes" table
 * in a DataSet and returns that DataSet's XML.
 */
using System.Collections.Generic;

namespace Zendanex.GUWCF.Seguridad.GU.BusinessL
{
    public class ResultadoOperacion
    {
        public ResultadoOperacion()
        {
            // Clear sets both the flag and the list, so a new instance starts as success with no
            // messages.
            this.Clear();
        }

        private bool estadoOperacion;
        /// <summary>
        /// true	: si se pudieron hacer todas las operaciones
        /// false: no se pudieron hacer todas las operaciones
        /// </summary>
        public bool EstadoOperacion
        {
            get
            {
                return this.estadoOperacion;
            }
            // Setting true, then false, then true leaves false; only Clear restores true.
            set
            {
                //si ya habia ocurrido un error, no puede ponerse en true, solo puedo es mas grave
                this.estadoOperacion = (this.estadoOperacion ? value : false);
            }
        }

        private List<MensajesSistema> resultadoOperaciones;
        /// <summary>
        /// Returns the live list, so items added through it show in GetMensajes and ToXMLstring;
        /// Clear swaps in a new list.
        /// </summary>
        public List<MensajesSistema> ResultadoOperaciones
        {
            get
            {
                return resultadoOperaciones;
            }
        }


        public List<MensajesSistema> GetMensajes()
        {
            return this.ResultadoOperaciones;
        }

        public void AddMensajes(MensajesSistema mensaje)
        {
            this.ResultadoOperaciones.Add(mensaje);
        }


        /// <summary>
        /// A null or empty value becomes a single space, so each row stores a non-null value in
        /// every column.
        /// </summary>
        private string LlenarNoNull(string p)
        {
            if (p == null || p.Length == 0)
            {
                p = " ";
            }
            return p;
        }
        /// <summary>
        /// serializa el resultado a un xml
        /// </summary>
        public string ToXMLstring()
        {
            // excepcionGenerada has no column, so it never appears in the XML.
            System.Data.DataSet ds = new System.Data.DataSet();
            System.Data.DataTable dt = new System.Data.DataTable("Mensajes");
            ds.Tables.Add(dt);
            dt.Columns.Add(new System.Data.DataColumn("tipoMensaje", typeof(string)));
            dt.Columns.Add(new System.Data.DataColumn("descripcion", typeof(string)));
            dt.Columns.Add(new System.Data.DataColumn("sistema", typeof(string)));

            System.Data.DataRow dr;
            foreach (MensajesSistema m in this.ResultadoOperaciones)
            {
                dr = dt.NewRow();
                dr["tipoMensaje"] = LlenarNoNull(m.tipoMensaje);
                dr["descripcion"] = LlenarNoNull(m.descripcion);
                dr["sistema"] = LlenarNoNull(m.sistema);
                dt.Rows.Add(dr);
            }

            return ds.GetXml();
        }


        public void Clear()
        {
            this.estadoOperacion = true;
            this.resultadoOperaciones = new List<MensajesSistema>();
        }


    }
}
