/*
 * Acts as a System.Transactions resource manager that runs one user-account operation against an
 * IUsuario backend supplied by a subclass. A caller sets the static tipoOperacion and hands the
 * data through datosUsuario before the transaction prepares. Prepare then runs the chosen
 * operation and votes, and Commit or Rollback ask the backend to keep or undo it. Outcomes are
 * logged through Util under the "gestion" context, tagged with the current tipoOperacion, and
 * GetXMLResultadoOperacion reads them back. Schedule and group changes and the lookups call the
 * backend directly, outside this voting path.
 */
using System;
using System.Transactions;


namespace Zendanex.GUWCF.Seguridad.GU.BusinessL
{
    public class GestorPadre : IEnlistmentNotification
    {

        /// <summary>
        /// Static, so one value is shared by every instance of this class and its subclasses in the
        /// process. It must hold an OperacionG code before Prepare runs, and it tags each logged
        /// result. A failed Prepare sets it to -1, so a later Prepare no longer sees the failed
        /// code until a caller sets it again.
        /// </summary>
        public static int tipoOperacion = 0;
        /// <summary>
        /// Operaciones que GestorTransaccion pide; cada valor es el codigo de TiposOperaciones con
        /// que Prepare elige la operacion y Util registra su resultado.
        /// </summary>
        public enum OperacionG
        {
            Ninguna = TiposOperaciones.NINGUNA,
            /// <summary>
            /// Leer reuses the OTRAS code, and Prepare has no case for it.
            /// </summary>
            Leer = TiposOperaciones.OTRAS,
            Crear = TiposOperaciones.CREARUSUARIO,
            Modificar = TiposOperaciones.MODIFICARUSUARIO,
            Transferir = TiposOperaciones.TRANSFERENCIA,
            Retirar = TiposOperaciones.RETIRO,
            Estado = TiposOperaciones.CAMBIOESTADO,
            Horario = TiposOperaciones.MODIFICARHORARIO,
            Grupos = TiposOperaciones.MODIFICARGRUPO,
            Cambiar = TiposOperaciones.CAMBIOPASSWORDUSUARIO,
            CambiarA = TiposOperaciones.CAMBIOAUTOMATICOPASSWORDUSUARIO,
            Listar = TiposOperaciones.LISTAR
        }
        /// <summary>
        /// Passed to Util both when logging and when reading results back, and shared by all
        /// instances.
        /// </summary>
        private static string contexto = "gestion";
        #region atributos
        /// <summary>
        /// Read only by the private operations that Prepare calls, so it must be assigned through
        /// datosUsuario before the transaction prepares. SetPassWord and
        /// SetPassworGenericoAutomatico read its fields directly, so with no data set the exception
        /// is caught in Prepare and the vote becomes a rollback.
        /// </summary>
        private DatosUsuario datosU;
        private IUsuario user;
        public IUsuario User
        {
            get { return user; }
            set { user = value; }
        }
        private string nombreSistema;
        public string NombreSistema
        {
            get { return nombreSistema; }
            set { nombreSistema = value; }
        }
        #endregion atributos

        #region constructores
        /// <summary>
        /// The subclass passes its backend and the same name it gave that backend; User stays
        /// replaceable through the property.
        /// </summary>
        public GestorPadre(IUsuario User, String NombreSistema)
        {
            this.User = User;
            this.NombreSistema = NombreSistema;
        }
        #endregion constructore
        #region metodos publicos
        public string GetXMLResultadoOperacion()
        {
            return Util.GetXMLResultadoOperacion(contexto);
        }

        //para mando la lista de datos
        public void datosUsuario(DatosUsuario datosUser)
        {
            datosU = datosUser;
        }


        /// <summary>
        /// The backend returns a message where null or empty means success; the null test comes
        /// first so Length is never read on null. error_ is logged as is, then inverted so the
        /// caller gets true on success: "" logs success and returns true, while "fallo" logs an
        /// error and returns false.
        /// </summary>
        public bool ModificarHorario(string codigoU, HorarioUsuario horarioU)
        {
            string strMensaje = string.Empty;
            bool error_ = true;
            string mensaje = User.ModificarHorario(codigoU, horarioU);
            strMensaje = mensaje;
            if (mensaje == null || strMensaje.Length == 0)
            {
                error_ = false;
            }
            Preparar_resultadoOperacion(error_, strMensaje, nombreSistema, codigoU);
            error_ = !error_;
            return error_;
        }


        /// <summary>
        /// Same success rule, logging and inversion as ModificarHorario.
        /// </summary>
        public bool ModificarGrupos(string codigoU, GruposSistema gruposU)
        {
            string strMensaje = null;
            bool error_ = true;

            string mensaje = User.ModificarGrupos(codigoU, gruposU);

            strMensaje = mensaje;
            if (mensaje == null || strMensaje.Length == 0)
            {
                error_ = false;
            }
            Preparar_resultadoOperacion(error_, strMensaje, nombreSistema, codigoU);
            error_ = !error_;
            return error_;
        }

        //recibe la lista de codigos de usuarios a consultar
        public string GetDatosBasicosU(string codigoU)
        {
            // Without a backend the lookups fail with a plain Exception rather than a null
            // dereference; the private operations repeat the same guard.
            if (User == null)
            {
                throw new Exception("error de programacion, debe particularizar el User");
            }
            return User.GetDatosBasicosU(codigoU);

        }

        public string ListarHorarios(string codigoU)
        {
            if (User == null)
            {
                throw new Exception("error de programacion, debe particularizar el User");
            }
            return User.ListarHorarios(codigoU);
        }

        public GruposSistema ListarGrupos(string codigo, string filtroTAG)
        {
            if (User == null)
            {
                throw new Exception("error de programacion, debe particularizar el User");
            }
            return User.ListarGrupos(codigo, filtroTAG);
        }

        public string ListarUsuarios(string criterio, string codigoU, string usrColumna)
        {
            if (User == null)
            {
                throw new Exception("error de programacion, debe particularizar el User");
            }
            return User.ListarUsuarios(criterio, codigoU, usrColumna);
        }



        #endregion

        #region funciones de Transacciones

        /// <summary>
        /// Runs the operation chosen by tipoOperacion with the data set earlier through
        /// datosUsuario. Any exception, including an unknown code, or a false result forces a
        /// rollback instead of a Prepared vote.
        /// </summary>
        public void Prepare(PreparingEnlistment preparingEnlistment)
        {
            // Starts true so that, when no exception occurs, the success entry after the try gets
            // written.
            bool correcto = true;
            try
            {
                switch (tipoOperacion)
                {
                    case (int)OperacionG.Crear:
                        correcto = CreacionUsuario();
                        break;
                    case (int)OperacionG.Modificar:
                        correcto = Modificacion();
                        break;
                    case (int)OperacionG.Transferir:
                        correcto = Transferencia();
                        break;
                    case (int)OperacionG.Estado:
                        correcto = CambiarEstado();
                        break;
                    case (int)OperacionG.Retirar:
                        correcto = Retiro();
                        break;
                    case (int)OperacionG.Cambiar:
                        correcto = SetPassWord();
                        break;
                    case (int)OperacionG.CambiarA:
                        correcto = SetPassworGenericoAutomatico();
                        break;

                    // Ninguna, Leer, Horario, Grupos, Listar and any other code land here and end
                    // in a rollback vote.
                    default:
                        throw new Exception("error de programacion");
                }
                // Una operacion que devuelve false tambien fuerza el rollback.
                if (!correcto)
                {
                    throw new Exception("la operacion no pudo ser realizada");
                }
                //si todo salio bien, se envia el mensaje de preparado
                preparingEnlistment.Prepared();
            }
            catch (Exception ex)
            {
                // Logged before tipoOperacion is reset, so the entry still carries the operation
                // that failed.
                Preparar_resultadoOperacion(true, ex.Message, NombreSistema, null);
                correcto = false;
                // A failure of ForceRollback itself is logged as a second error instead of
                // escaping the notification.
                try
                {
                    tipoOperacion = -1;
                    //rollback de preparing
                    preparingEnlistment.ForceRollback();
                }
                catch (Exception exx)
                {
                    Preparar_resultadoOperacion(true, exx.Message, NombreSistema, null);
                }
            }
            // Still true only when the operation succeeded and Prepared() returned without
            // throwing.
            if (correcto)
            {
                Preparar_resultadoOperacion(false, string.Empty, NombreSistema, null);
            }
        }



        /// <summary>
        /// Nothing is logged here, because the success entry was already written in Prepare. Done
        /// is reached only if User.Commit returns without throwing.
        /// </summary>
        public void Commit(Enlistment enlistment)
        {
            User.Commit();
            //decirle que ya termino
            enlistment.Done();
        }

        public void InDoubt(Enlistment enlistment)
        {
            // The backend is neither committed nor rolled back; the outcome is only logged as an
            // error before the enlistment is released.
            Preparar_resultadoOperacion(true, "hay duda en la realizacion de la operacion, asi que por seguridad se cancela", NombreSistema, null);
            //decirle que ya termino
            enlistment.Done();
        }
        public void Rollback(Enlistment enlistment)
        {
            // The backend's boolean chooses between a success entry and an error entry; Done is
            // called either way.
            if (User.RollBack())
            {
                Preparar_resultadoOperacion(false, "el rollBack de la operacion fue realizado exitosamente", NombreSistema, null);
            }
            else
            {
                Preparar_resultadoOperacion(true, "el rollBack de la operacion no pudo ser realizada", NombreSistema, null);
            }

            //decirle que ya termino
            enlistment.Done();
        }

        #endregion


        #region metodos privados
        /// <summary>
        /// Each private operation hands datosU, or fields of it, to the backend, and the boolean it
        /// returns becomes Prepare's vote.
        /// </summary>
        private bool CreacionUsuario()
        {
            if (User == null)
            {
                throw new Exception("error de programacion, debe particularizar el User");
            }
            return User.CreacionUsuario(datosU);
        }
        private bool Modificacion()
        {
            if (User == null)
            {
                throw new Exception("error de programacion, debe particularizar el User");
            }
            return User.ModificacionUsuario(datosU);
        }
        private bool Transferencia()
        {
            if (User == null)
            {
                throw new Exception("error de programacion, debe particularizar el User");
            }
            return User.Transferencia(datosU);
        }
        private bool Retiro()
        {
            if (User == null)
            {
                throw new Exception("error de programacion, debe particularizar el User");
            }
            return User.Retiro(datosU);
        }

        private bool SetPassWord()
        {
            if (User == null)
            {
                throw new Exception("error de programacion, debe particularizar el User");
            }
            // Passes TagString along with code and password, while the automatic variant below
            // passes only code and password.
            return User.SetPassWord(datosU.CodigoUsuario, datosU.Password, datosU.TagString);
        }

        private bool SetPassworGenericoAutomatico()
        {
            if (User == null)
            {
                throw new Exception("error de programacion, debe particularizar el User");
            }
            return User.SetPassworGenericoAutomatico(datosU.CodigoUsuario, datosU.Password);
        }

        private bool CambiarEstado()
        {
            if (User == null)
            {
                throw new Exception("error de programacion, debe particularizar el User");
            }
            return User.CambiarEstado(datosU);
        }


        /// <summary>
        /// Entries from this class use the static tipoOperacion at the moment of the call and the
        /// "gestion" context.
        /// </summary>
        private void Preparar_resultadoOperacion(bool error_, string strMensaje, string nombreSistema, string UsuCodigo)
        {
            Util.Preparar_resultadoOperacion(error_, strMensaje, nombreSistema, UsuCodigo, tipoOperacion, contexto);
        }

        /// <summary>
        /// Forwards straight to the backend; nothing is logged.
        /// </summary>
        public string GetIdUsuario(string key)
        {
            return User.GetIdUsuario(key);
        }

        public string GetCodigoUsuario(string key)
        {
            return User.GetCodigoUsuario(key);
        }

        public bool ExisteUsuario(string codigoU)
        {
            return User.ExisteUsuario(codigoU);
        }
        #endregion

    }
}
