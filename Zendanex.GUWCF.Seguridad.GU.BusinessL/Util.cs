using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.DirectoryServices;
using System.Data;
using System.Collections;
using System.Diagnostics;
using System.Security.Cryptography;


namespace Zendanex.GUWCF.Seguridad.GU.BusinessL
{
    /// <summary>
    /// Instancias de este tipo son usadas como contenedores para almacenar 
    /// la información de grupos de un sistema.
    /// Este tipo NO expone operaciones al cliente.
    /// </summary>
    [System.Runtime.Serialization.DataContractAttribute(Namespace = "http://schemas.empresa.example/2008/07/InfEmpleados")]
    public class GruposSistema
    {
        List<GrupoSistema> l;

        [System.Runtime.Serialization.DataMemberAttribute()]
        public List<GrupoSistema> grupos
        {
            get { return this.l; }
            set { this.l = value; }
        }

        public GruposSistema()
        {
            this.grupos = new List<GrupoSistema>();
        }

        public GruposSistema(List<GrupoSistema> gruposIniciales)
        {
            // The given list is kept as is, not copied, so later additions here also appear in the
            // caller's list. A null list makes the Add methods throw.
            this.grupos = gruposIniciales;
        }

        public void AddGruposSistema(List<GrupoSistema> gruposNew)
        {
            this.grupos.AddRange(gruposNew);
        }

        public void AddGrupoSistema(GrupoSistema grupoNew)
        {
            this.grupos.Add(grupoNew);
        }

        [System.ServiceModel.OperationContract]
        public void AddGrupoSistema(string codigoG, string descG, int tipoOpeG, string tiposisG)
        {
            GrupoSistema grupoN = new GrupoSistema();
            grupoN.codigo = codigoG;
            grupoN.descripcion = descG;
            grupoN.tipoOperacion = tipoOpeG;
            // The system type is stored in upper case so GetGruposSistemaList can match it without
            // regard to case. A null tiposisG throws here.
            grupoN.tipoSistema = tiposisG.ToUpper();
            grupos.Add(grupoN);

        }

        public List<GrupoSistema> GetGruposSistemaList(string tipoS)
        {
            tipoS = tipoS.ToUpper();

            List<GrupoSistema> pRet = new List<GrupoSistema>();
            foreach (GrupoSistema g in this.grupos)
            {
                // A group added through the other overloads with a null tipoSistema makes this
                // comparison throw.
                if (g.tipoSistema.ToUpper() == tipoS) { pRet.Add(g); }
            }
            return pRet;

        }

        public GruposSistema GetGruposSistema(string tipoS)
        {
            tipoS = tipoS.ToUpper();

            // The filtered list is a new list, but it holds the same GrupoSistema objects as this
            // instance.
            return new GruposSistema(this.GetGruposSistemaList(tipoS));
        }

        public string ToXMLstring()
        {
            DataSet ds = new DataSet();
            DataTable grupos = new DataTable("Grupos");

            ds.Tables.Add(grupos);
            grupos.Columns.Add(new DataColumn("GrupoID", typeof(string)));
            grupos.Columns.Add(new DataColumn("GrupoDesc", typeof(string)));
            grupos.Columns.Add(new DataColumn("TipoSistema", typeof(string)));
            foreach (GrupoSistema g in this.grupos)
            {
                DataRow dr = grupos.NewRow();

                dr["GrupoID"] = LlenarNoNull(g.codigo);
                dr["GrupoDesc"] = LlenarNoNull(g.descripcion);
                dr["TipoSistema"] = LlenarNoNull(g.tipoSistema);
                grupos.Rows.Add(dr);
            }
            return ds.GetXml();

        }

        /// <summary>
        /// Empty or null values become a single space, so the row keeps every column in the XML
        /// output. A DataSet omits elements for null values.
        /// </summary>
        private string LlenarNoNull(string p)
        {
            //Este ajuste es necesario para que se mantenga la estructura
            //de las tablas para los clientes que deserializen con el LLAP.
            if (p == null || p.Length == 0)
            {
                p = " ";
            }
            return p;
        }

    }

    /// <summary>
    /// Instancias de este tipo son usadas como contenedores para almacenar 
    /// la información de un grupo.
    /// Este tipo NO expone operaciones al cliente.
    /// </summary>
    [System.Runtime.Serialization.DataContractAttribute(Namespace = "http://schemas.empresa.example/2008/07/InfEmpleados")]
    public class GrupoSistema
    {
        /// <summary>
        /// Values for tipoOperacion: add, remove, or leave the group unchanged.
        /// </summary>
        public const Int32 AGREGAR = 1;
        public const Int32 ELIMINAR = -1;
        public const Int32 NADA = 0;


        private string cod;
        private string desc;
        private string tipoSis;
        private int tipoOper;

        [System.Runtime.Serialization.DataMemberAttribute()]
        public string codigo
        {
            get { return cod; }
            set { cod = value; }
        }

        [System.Runtime.Serialization.DataMemberAttribute()]
        public string descripcion
        {
            get { return desc; }
            set { desc = value; }
        }

        [System.Runtime.Serialization.DataMemberAttribute()]
        public string tipoSistema
        {
            get { return tipoSis; }
            set { tipoSis = value; }
        }

        [System.Runtime.Serialization.DataMemberAttribute()]
        public int tipoOperacion
        {
            get { return tipoOper; }
            set { tipoOper = value; }
        }
    }

    /// <summary>
    /// Clase encargada de de generar contraseñas aleatorias
    /// con el agregado de reglas personalizadas mediante 
    /// elementos del tipo {Char}
    /// </summary>
    public class GeneradorPassword
    {
        //variables/objetos
        private char[] mayus;
        private char[] minus;
        private char[] numerico;
        private char[] especiales;
        private int cantMayus;
        private int cantMinus;
        private int cantNumerico;
        private int cantEspeciales;

        /// <summary>
        /// Constructor por defecto encargado del acceso al web.config
        /// para la extraccion de los datos necesarios para la generacion 
        /// aleatoria de contraseñas
        /// </summary>
        public GeneradorPassword()
        {
            //se toman las variables estaticas
            mayus = System.Configuration.ConfigurationSettings.AppSettings["pwd_mayusculas"].ToCharArray();
            minus = System.Configuration.ConfigurationSettings.AppSettings["pwd_minusculas"].ToCharArray();
            numerico = System.Configuration.ConfigurationSettings.AppSettings["pwd_numerico"].ToCharArray();
            especiales = System.Configuration.ConfigurationSettings.AppSettings["pwd_especiales"].ToCharArray();
            //se toma la cantidad de caracteres por cada nivel
            cantMayus = (Convert.ToInt32(System.Configuration.ConfigurationSettings.AppSettings["cant_mayusculas"]));
            cantMinus = (Convert.ToInt32(System.Configuration.ConfigurationSettings.AppSettings["cant_minusculas"]));
            cantNumerico = (Convert.ToInt32(System.Configuration.ConfigurationSettings.AppSettings["cant_numerico"]));
            cantEspeciales = (Convert.ToInt32(System.Configuration.ConfigurationSettings.AppSettings["cant_especiales"]));
        }

        /// <summary>
        /// Constructor por encargado de la generación de la contraseña
        /// con los datos recibidos por su llamado.
        /// </summary>
        public GeneradorPassword(char[] mayus, char[] minus, char[] numerico, char[] especiales, Int32 cantMayus, Int32 cantMinus, Int32 cantNumerico, Int32 cantEspeciales)
        {
            this.mayus = mayus;
            this.minus = minus;
            this.numerico = numerico;
            this.especiales = especiales;
            this.cantMayus = cantMayus;
            this.cantMinus = cantMinus;
            this.cantNumerico = cantNumerico;
            this.cantEspeciales = cantEspeciales;
        }

        /// <summary>
        /// Metodo generador de contraseñas.
        /// Genera una contraseña aleatoria con baso en 
        /// la indicación del numero maximo de caracteres 
        /// posibles para cada uno de los cuatro grupos
        /// de caracteres configurados en la instancia.
        /// </summary>
        public string Generador()
        {
            // Variables propias
            char[] MAYUS = this.mayus;
            char[] MINUS = this.minus;
            char[] NUMERICO = this.numerico;
            char[] ESPECIALES = this.especiales;
            int CANT_MAYUS = this.cantMayus;
            int CANT_MINUS = this.cantMinus;
            int CANT_NUMERICO = this.cantNumerico;
            int CANT_ESPECIALES = this.cantEspeciales;

            // Variables para las operaciones
            var CANTIDAD_TOTAL = (CANT_MAYUS + CANT_MINUS + CANT_NUMERICO + CANT_ESPECIALES);
            StringBuilder SB = new StringBuilder();
            RandomNumberGenerator Rnd = RandomNumberGenerator.Create();
            // A separate generator picks the character within the group. Rnd only chooses which
            // group comes next.
            RandomNumberGenerator RndA = RandomNumberGenerator.Create();
            int x = 0;

            // x counts attempts, not appended characters. When the chosen group is used up, x is
            // decremented and the loop tries again, so exactly CANTIDAD_TOTAL characters are
            // appended.
            while (x < CANTIDAD_TOTAL)
            {
                //se genera la contraseña
                switch (Siguiente(Rnd, 4))
                {
                    case 0:
                        if (CANT_MAYUS == 0)
                        {
                            x--;
                        }
                        else
                        {
                            SB.Append(MAYUS[Siguiente(RndA, MAYUS.Count())]);
                            CANT_MAYUS--;
                        }
                        break;
                    case 1:
                        if (CANT_MINUS == 0)
                        {
                            x--;
                        }
                        else
                        {
                            SB.Append(MINUS[Siguiente(RndA, MINUS.Count())]);
                            CANT_MINUS--;
                        }
                        break;
                    case 2:
                        if (CANT_NUMERICO == 0)
                        {
                            x--;
                        }
                        else
                        {
                            SB.Append(NUMERICO[Siguiente(RndA, NUMERICO.Count())]);
                            CANT_NUMERICO--;
                        }
                        break;
                    case 3:
                        if (CANT_ESPECIALES == 0)
                        {
                            x--;
                        }
                        else
                        {
                            SB.Append(ESPECIALES[Siguiente(RndA, ESPECIALES.Count())]);
                            CANT_ESPECIALES--;
                        }
                        break;
                }
                x++;
            }
            return SB.ToString();
        }

        /// <summary>
        /// Devuelve un entero aleatorio uniforme entre 0 (incluido) y max (excluido).
        /// </summary>
        private static int Siguiente(RandomNumberGenerator rng, int max)
        {
            // A zero or negative range returns 0 without drawing. Indexing an empty character
            // array with that 0 still throws.
            if (max <= 0)
            {
                return 0;
            }
            byte[] buffer = new byte[4];
            // Largest multiple of max that fits in a uint; values at or above it are redrawn so
            // every remainder is equally likely. Example: max = 10 gives limite = 4294967290, so
            // the last six uint values are discarded.
            uint limite = uint.MaxValue - (uint.MaxValue % (uint)max);
            uint valor;
            do
            {
                rng.GetBytes(buffer);
                valor = BitConverter.ToUInt32(buffer, 0);
            } while (valor >= limite);
            return (int)(valor % (uint)max);
        }
    }

    public static class Util
    {
        /// <summary>
        /// Static and shared by every call in the process, keyed by context. Entries stay until
        /// LimpiarMensajes removes them. Hashtable permits multiple readers but only a single
        /// writer at a time.
        /// </summary>
        private static Hashtable resultadoOperacion = Hashtable.Synchronized(new Hashtable());
        private const String nombreLog = "Gestion de Usuarios";

        /// <summary>
        /// Operacion sobre la pertenencia de un usuario a un grupo, con los valores de GrupoSistema.
        /// </summary>
        public enum TipoOperacionG
        {
            Agregar = GrupoSistema.AGREGAR,
            Eliminar = GrupoSistema.ELIMINAR
        }

        /// <summary>
        /// Adiciona valores con la información del resultado de una operación con base
        /// a las variables recibidas por el metodo.
        /// </summary>
        /// <param name="iserror"> parámetro {bool} indicador si hubo error durante la operación. </param>
        /// <param name="StrMensaje"> parámetro {String} descripción del error. </param>
        /// <param name="nombreSistema">parámetro {String} descripción del sistema. </param>
        /// <param name="UsuCodigo">parámetro {String} descripción del Usuario </param>
        public static void Preparar_resultadoOperacion(Boolean iserror, string StrMensaje,
            String nombreSistema, String UsuCodigo, Int32 TipoOperacion, String contexto)
        {
            //Si TipoOperacion=0 no se adiciona nada al resultado de la operación.
            if (TipoOperacion == TiposOperaciones.OTRAS)
            {
                return;
            }

            if (String.IsNullOrEmpty(nombreSistema))
            {
                // A missing system name is recorded as "General" so the message text always names
                // a system.
                nombreSistema = "General";
            }

            if (String.IsNullOrEmpty(contexto))
            {
                // An empty context is stored under the fixed key "x", so all context-less calls
                // share one entry.
                contexto = "x";
            }

            // The text form of the operation is built into both message texts.
            String Operacion = TiposOperaciones.OperationToString(TipoOperacion);

            // A context's entry is created on first use and then reused. Every message for that
            // context accumulates in the same ResultadoOperacion. The lock keeps two calls from
            // adding the same new context.
            lock (resultadoOperacion.SyncRoot)
            {
                if (resultadoOperacion[contexto] == null)
                {
                    resultadoOperacion.Add(contexto, new ResultadoOperacion());
                }
            }

            MensajesSistema mensajes = new MensajesSistema();

            mensajes.sistema = nombreSistema;
            mensajes.excepcionGenerada = StrMensaje;

            if (iserror)
            {
                mensajes.tipoMensaje = "Error";
                mensajes.descripcion = ("LA OPERACION " + Operacion + " NO SE COMPLETO EN EL SISTEMA "
                    + nombreSistema + (String.IsNullOrEmpty(UsuCodigo) ?
                    null : (" PARA EL USUARIO " + UsuCodigo)) + " DEBIDO A ERRORES INTERNOS.");
                ((ResultadoOperacion)resultadoOperacion[contexto]).EstadoOperacion = false;
            }
            else
            {
                mensajes.tipoMensaje = "Informacion";
                mensajes.descripcion = ("LA OPERACION " + Operacion
                          + " FUE COMPLETADA EXITOSAMENTE EN EL SISTEMA: " + nombreSistema +
                          (String.IsNullOrEmpty(UsuCodigo) ?
                          null : (" PARA EL USUARIO: " + UsuCodigo)));
                //No se toca con EstadoOperacion: si estaba en false, debe quedar en false.
            }

            ((ResultadoOperacion)resultadoOperacion[contexto]).AddMensajes(mensajes);

        }


        /// <summary>
        /// Este método realiza la creación de un contenedor {DataSet} con
        /// la información obtenida con el resultado de una o varias transacciones
        /// en el LLAP
        /// </summary>
        public static string GetXMLResultadoOperacion(String contexto = null)
        {
            //crear tabla a partir de la información del resultado de la operación:
            if (String.IsNullOrEmpty(contexto))
            {
                DataSet ds2 = new DataSet();
                DataTable tblMensajes = new DataTable("Mensajes");

                ds2.Tables.Add(tblMensajes);
                tblMensajes.Columns.Add(new DataColumn("tipoMensaje", typeof(string)));
                tblMensajes.Columns.Add(new DataColumn("descripcion", typeof(string)));
                tblMensajes.Columns.Add(new DataColumn("sistema", typeof(string)));


                //Dependiendo del contexto, se envían los mensajes de los sistemas del contexto que se indica
                foreach (ResultadoOperacion resultado in resultadoOperacion.Values)
                {
                    foreach (MensajesSistema msg in resultado.ResultadoOperaciones)
                    {
                        DataRow rw = tblMensajes.NewRow();

                        rw["tipoMensaje"] = LlenarNoNull(msg.tipoMensaje);
                        rw["descripcion"] = LlenarNoNull(msg.descripcion);
                        rw["sistema"] = LlenarNoNull(msg.sistema);
                        tblMensajes.Rows.Add(rw);
                    }
                }
                return ds2.GetXml();
            }
            else
            {
                //Dependiendo del contexto, se envían los mensajes de los sistemas del contexto que se indica
                if (resultadoOperacion[contexto] != null)
                {
                    return ((ResultadoOperacion)resultadoOperacion[contexto]).ToXMLstring();
                }
                else
                {
                    // An unknown context returns null rather than an empty XML document.
                    return null;
                }
            }
        }

        /// <summary>
        /// Realiza la limpieza de la informacion existente en las variables estaticas de esta clase.
        /// </summary>
        public static void LimpiarMensajes(String contexto = null)
        {
            if (!string.IsNullOrEmpty(contexto))
            {
                // Removing a key that is absent does nothing. An empty context instead replaces
                // the whole table, which discards every context.
                resultadoOperacion.Remove(contexto);
            }
            else
            {
                resultadoOperacion = new Hashtable();
            }
        }

        /// <summary>
        /// Same substitution as in GruposSistema, a space for null or empty, so every message row
        /// keeps all three columns.
        /// </summary>
        private static string LlenarNoNull(string p)
        {
            if (String.IsNullOrEmpty(p))
                p = " ";
            return p;
        }

        /// <summary>
        /// Crea entradas en el registro del log de sucesos. 
        /// Revisa los valores recibidos en las variables que parten de la operacion realizada. 
        /// </summary>
        public static void LogSucesos()
        {
            LogSucesos(nombreLog);
        }

        /// <summary>
        /// Crea entradas en el registro del log de sucesos. 
        /// Revisa los valores recibidos en las variables que parten de la operacion realizada. 
        /// </summary>
        /// <param name="nombreRegistro"> parámetro {String} nombre a asignar al tipo de registro que se genera
        /// de los sucesos generados durante las operaciones de indexación </param>
        public static void LogSucesos(String nombreRegistro)
        {

            // Verificar que exista el source, si no crearlo.
            if (!EventLog.SourceExists(nombreLog))
            {
                // Crear el registro y el origen (source) al mismo tiempo
                EventLog.CreateEventSource(nombreLog, nombreLog);
            }

            // Crear la referencia al EventLog
            EventLog oEventLog = new EventLog();
            if (String.IsNullOrEmpty(nombreRegistro))
            {
                nombreRegistro = "general";
            }

            // Indicar el origen (source) (Creada con las mismas propiedades en el setup del servicio web)
            oEventLog.Source = nombreRegistro;

            //Preparación de la información a almacen en el registro:
            String Detalle = "";
            Boolean estado = true;

            // Reads every context, but nothing here clears them. Without a later call to
            // LimpiarMensajes, the next log entry repeats these messages.
            foreach (ResultadoOperacion resultado in resultadoOperacion.Values)
            {
                foreach (MensajesSistema mensaje in resultado.ResultadoOperaciones)
                {
                    Detalle = Detalle + "RESULTADO PARCIAL: " + mensaje.descripcion + "  "
                        + mensaje.tipoMensaje + " " + mensaje.sistema + " " + mensaje.excepcionGenerada
                        + "\n";
                    // One "Error" message in any context turns the summary into a Warning entry.
                    estado = estado && mensaje.tipoMensaje != "Error";
                }
            }

            // With no stored messages, estado stays true and the entry reports success.
            Detalle = Detalle + "RESULTADO FINAL: " +
                (estado ? "SE COMPLETO CORRECTAMENTE" : "NO SE HA PODIDO REALIZAR LA OPERACION SATISFACTORIAMENTE");
            EventLogEntryType tipo = (estado ? EventLogEntryType.Information : EventLogEntryType.Warning);

            // Every summary is written under the same fixed event ID.
            oEventLog.WriteEntry(Detalle, tipo, 999); // (999) el evento también puede ser seteado.
            oEventLog.Dispose();
        }

        /// <summary>
        /// Adiciona valores con la información del resultado de una operación con base
        /// a las variables recibidas por el metodo.
        /// </summary>
        /// <param name="iserror"> parámetro {bool} indicador si hubo error durante la operación. </param>
        /// <param name="StrMensaje"> parámetro {String} descripción del error. </param>
        /// <param name="nombreSistema">parámetro {String} descripción del sistema. </param>
        public static void Preparar_resultadoOperacion(bool iserror, string StrMensaje, string nombreSistema, int TipoOperacion, string contexto)
        {
            // Same as the full overload, with no user, so the message omits the user clause.
            Preparar_resultadoOperacion(iserror, StrMensaje, nombreSistema, null, TipoOperacion, contexto);
        }

    }
}
