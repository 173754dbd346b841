using System;
using System.Collections.Generic;
using System.Transactions;
using System.IO;
using System.Data;
using System.Xml;

namespace Zendanex.GUWCF.Seguridad.GU.BusinessL
{
    /// <summary>
    /// Clase principal de gestion de operaciones sobre los datos 
    /// </summary>
    public class GestorTransaccion : IGestorTransaccion
    {
        private const int ConsultaCodigo = 0;

        private const int ConsultaId = 1;

        private List <GestorPadre> gestores;

        private string contexto = "GestorTransacciones";

        /// <summary>
        /// iniciacilizacion de la lista de gestores 
        /// </summary>
        public GestorTransaccion()
        {
            gestores = new List<GestorPadre>();
            GestorPadre g = new GestionBD();
            GestorPadre s = new GestionBDSieweb();
            GestorPadre a = new GestionAD();
            // The static operation type is reset to Leer whenever a GestorTransaccion is created,
            // so every instance changes it for every manager in the process.
            GestorPadre.tipoOperacion = (int)GestorPadre.OperacionG.Leer;
            gestores.Add(g);
            gestores.Add(s);
            gestores.Add(a);
            // Clearing the messages here means GetXMLResultados only reports messages logged after
            // this instance was built.
            Util.LimpiarMensajes();
        }

        /// <summary>
        /// Cracion de Usuario, escribe en las tres bases de datos 
        /// </summary>
        /// <param name="datosU">filtro en "TagString" el CodDependencia</param>
        /// <returns>password generada</returns>
        public string Creacion(DatosUsuario datosU)
        {
            return this.EnlistarTransaccion(datosU, (int)GestorPadre.OperacionG.Crear);
        }

        /// <summary>
        /// Modificacion de Usuario, escribe en las tres bases de datos 
        /// </summary>
        /// <param name="datosU"></param>
        public string Modificacion(DatosUsuario datosU)
        {
            return this.EnlistarTransaccion(datosU, (int)GestorPadre.OperacionG.Modificar);
        }

        /// <summary>
        /// Transferencia de Usuario, escribe en las tres bases de datos 
        /// </summary>
        /// <param name="datosU">filtro en "TagString" el CodDependencia</param>
        public string Transferencia(DatosUsuario datosU)
        {
            return this.EnlistarTransaccion(datosU, (int)GestorPadre.OperacionG.Transferir);
        }

        /// <summary>
        /// Retiro de Usuario, escribe en las tres bases de datos 
        /// </summary>
        /// <param name="datosU"></param>
        public string Retiro(DatosUsuario datosU)
        {
            return this.EnlistarTransaccion(datosU, (int)GestorPadre.OperacionG.Retirar);
        }

        /// <summary>
        /// Cambiar el estado de un Usuario, escribe en las tres bases de datos 
        /// </summary>
        /// <param name="codigoU"></param>
        /// <param name="activar"></param>
        /// <param name="bloqueado"></param>
        public string CambiarEstado(string codigoU, int activar, int bloqueado)
        {
            DatosUsuario datosU = new DatosUsuario();
            datosU.CodigoUsuario = codigoU;
            datosU.Activar = activar;
            datosU.Bloqueado = bloqueado;
            return this.EnlistarTransaccion(datosU, (int)GestorPadre.OperacionG.Estado);
        }


        /// <summary>
        /// Intercambia la password
        /// </summary>
        /// <param name="codigoU"></param>
        /// <param name="oldPassword"></param>
        /// <param name="newPassword"></param>
        /// <returns></returns>
        public string SetPassWord(string codigoU, string oldPassword, string newPassword)
        {
            // For a password change, TagString carries the new password and Password carries the
            // old one. The managers read both from these fields.
            DatosUsuario datosU = new DatosUsuario();
            datosU.CodigoUsuario = codigoU;
            datosU.Password = oldPassword;
            datosU.TagString = newPassword;
            return this.EnlistarTransaccion(datosU, (int)GestorPadre.OperacionG.Cambiar);
        }

        /// <summary>
        /// Genera de forma automatica una password y la setea en el usuario correspondiente 
        /// </summary>
        /// <param name="codigoU"></param>
        /// <returns></returns>
        public string SetPassworGenericoAutomatico(string codigoU)
        {
            DatosUsuario datosU = new DatosUsuario();
            datosU.CodigoUsuario = codigoU;
            return this.EnlistarTransaccion(datosU, (int)GestorPadre.OperacionG.CambiarA);
        }


        /// <summary>
        /// Solo modifica el Hoario, basado en el Codigo de Usuario
        /// el objeto de datos de entrada debe apuntar a la BD correcta
        /// </summary>
        /// <param name="codigoU"></param>
        /// <param name="horarioU"></param>
        /// <returns></returns>
        public bool ModificarHorario(string codigoU, HorarioUsuario horarioU)
        {
            // Schedule changes go to AD, Sieweb and BD one after another with no shared
            // transaction. An exception leaves any earlier system already changed, and the method
            // returns false.
            bool resultado = true;

            try
            {
                GestorPadre gestor = new GestionAD();
                resultado = gestor.ModificarHorario(codigoU, horarioU);
                gestor = new GestionBDSieweb();
                resultado &= gestor.ModificarHorario(codigoU, horarioU);
                gestor = new GestionBD();
                resultado &= gestor.ModificarHorario(codigoU, horarioU);
            }
            catch (Exception ex)
            {
                resultado = false;
                Util.Preparar_resultadoOperacion(true, ex.Message, contexto, codigoU, (int)GestorPadre.OperacionG.Horario, contexto);
            }
            finally
            {
                Util.LogSucesos();
            }

            return resultado;
        }

        /// <summary>
        /// Modificar los grupos del usuario, basado en el Codigo de Usuario
        /// </summary>
        /// <param name="codigoU"></param>
        /// <param name="gruposU"></param>
        /// <returns></returns>
        public bool ModificarGrupos(string codigoU, GruposSistema gruposU )
        {
            bool resultado = true;
            try
            {
                // Each system receives only the groups filtered by its own NombreSistema from
                // gruposU. These updates are not transactional: a failure in a later system does
                // not undo the earlier ones.
                GestorPadre gestor = new GestionAD();
                GruposSistema grupos = new GruposSistema();
                grupos.AddGruposSistema(gruposU.GetGruposSistemaList(gestor.NombreSistema));
                resultado = gestor.ModificarGrupos(codigoU, grupos);
                gestor = new GestionBDSieweb();
                grupos = new GruposSistema();
                grupos.AddGruposSistema(gruposU.GetGruposSistemaList(gestor.NombreSistema));
                resultado &= gestor.ModificarGrupos(codigoU, grupos);
                gestor = new GestionBD();
                grupos = new GruposSistema();
                grupos.AddGruposSistema(gruposU.GetGruposSistemaList(gestor.NombreSistema));
                resultado &= gestor.ModificarGrupos(codigoU, grupos);
            }
            catch (Exception ex)
            {
                resultado = false;
                Util.Preparar_resultadoOperacion(true, ex.Message, contexto, codigoU, (int)GestorPadre.OperacionG.Grupos, contexto);
            }
            finally
            {
                Util.LogSucesos();
            }

            return resultado;
        }

        /// <summary>
        /// lista grupos de un usuario o listar todos los grupos si no recibe codigo de usuario, ignora password
        /// </summary>
        /// <param name="codigoU"></param>
        /// <returns></returns>
        public string ListarGrupos(string codigoU, string tipoSistema, string filtroTAG)
        {
            // A tipoSistema matching one system name lists only that system. A tipoSistema that
            // matches none, including null, lists all three in the order Sieweb, BD, AD. An empty
            // codigoU becomes null, which lists every group.
            GestorPadre.tipoOperacion = (int)GestorPadre.OperacionG.Listar;
            GruposSistema grupos = new GruposSistema();
            GestorPadre ad, bd, sieweb;
            bool esLista = false;
            bool esPosible = !string.IsNullOrEmpty(codigoU);

            if (!esPosible)
            {
                codigoU = null;
            }

            ad = new GestionAD();
            bd = new  GestionBD();
            sieweb =new GestionBDSieweb();
            
            esLista = false;
            if (tipoSistema == ad.NombreSistema)
            {
                grupos.AddGruposSistema(ad.ListarGrupos(codigoU, filtroTAG).grupos);
                esLista = true;
            }
            if (tipoSistema == bd.NombreSistema)
            {
                grupos.AddGruposSistema(bd.ListarGrupos(codigoU, filtroTAG).grupos);
                esLista = true;
            }
            if (tipoSistema == sieweb.NombreSistema)
            {
                grupos.AddGruposSistema(sieweb.ListarGrupos(codigoU, filtroTAG).grupos);
                esLista = true;
            }

            if (!esLista)
            {
                grupos.AddGruposSistema(sieweb.ListarGrupos(codigoU, filtroTAG).grupos);
                grupos.AddGruposSistema(bd.ListarGrupos(codigoU, filtroTAG).grupos);
                grupos.AddGruposSistema(ad.ListarGrupos(codigoU, filtroTAG).grupos);
            }

            return grupos.ToXMLstring();
        }


        /// <summary>
        /// lista los datos basicos de usuario
        /// mezcla LOS DATOS BASICOS SIEWEB con los personales de telemercadeo
        /// </summary>
        /// <param name="codigoU"></param>
        /// <returns></returns>
        public string GetDatosBasicosU(string codigoU)
        {
            GestorPadre.tipoOperacion = (int)GestorPadre.OperacionG.Listar;
            DataSet usuariosBasicos = new DataSet();
            GestorPadre g= new GestionBDSieweb();
            string xmlString = g.GetDatosBasicosU(codigoU);

            // Sieweb must return exactly one table and BD exactly one table, each with exactly one
            // row, or an exception is thrown. The employee id column from BD is then appended to
            // the single Sieweb row. DTD processing and external resolution are turned off while
            // reading the XML.
            if (!string.IsNullOrEmpty(xmlString))
            {
                XmlTextReader reader = new XmlTextReader(new StringReader(xmlString)) { DtdProcessing = DtdProcessing.Prohibit, XmlResolver = null };
                usuariosBasicos.ReadXml(reader);
                if( usuariosBasicos.Tables.Count != 1)
                {
                    throw new Exception(   "error al obtener los datos, debe haber una coincidencia");
                }
            }
            
            DataTable personal = new DataTable();
            g = new GestionBD();
            xmlString = g.GetDatosBasicosU(codigoU);
            if (!string.IsNullOrEmpty(xmlString))
            {
                XmlTextReader reader = new XmlTextReader(new StringReader(xmlString)) { DtdProcessing = DtdProcessing.Prohibit, XmlResolver = null };
                DataSet datosTelemercadeo = new DataSet();
                datosTelemercadeo.ReadXml(reader);
                if (datosTelemercadeo.Tables.Count == 1)
                {
                    personal = datosTelemercadeo.Tables[0];
                }
                else 
                {
                    throw new Exception("Error al obtener los datos, debe haber una coincidencia");
                }
            }

            // If Sieweb returned empty XML, usuariosBasicos has no tables, so indexing Tables[0]
            // throws here rather than producing the message below.
            if( usuariosBasicos.Tables[0].Rows.Count != 1 || personal.Rows.Count != 1)
            {
                throw new Exception("Error al obtener los datos, debe haber una coincidencia");
            }


            string idEmpleado = "USUEMPIdEmpleado";
            usuariosBasicos.Tables[0].Columns.Add(new DataColumn(idEmpleado));
            usuariosBasicos.Tables[0].Rows[0][idEmpleado] = personal.Rows[0][idEmpleado];

            return usuariosBasicos.GetXml();
        }


        /// <summary>
        /// Lsita Usauarios, filtra por nombres ,apellidos ó codigos
        /// </summary>
        /// <param name="criterio"></param>
        /// <param name="codigoU"></param>
        /// <returns></returns>
        public string ListarUsuarios(  string criterio, string codigoU,   string usrColumna)
        {
            GestorPadre.tipoOperacion = (int)GestorPadre.OperacionG.Listar;
            GestionBDSieweb g = new GestionBDSieweb();
            return g.ListarUsuarios(criterio,   codigoU, usrColumna);

        }

        /// <summary>
        /// lsita los horarios de un usuario
        /// </summary>
        /// <param name="codigoU"></param>
        /// <returns></returns>
        public string ListarHorarios(string codigoU)
        {
            GestorPadre.tipoOperacion = (int)GestorPadre.OperacionG.Listar;
            GestionBDSieweb g = new GestionBDSieweb();
            return g.ListarHorarios(codigoU);
        }

        //************************************************
        //FUNCIONES INTERNAS  ADICIONALES ********



        /// <summary>
        /// prepara la operacion sobre el Usuario, escribe en las tres bases de datos 
        /// </summary>
        /// <param name="datosU"></param>
        private string EnlistarTransaccion(DatosUsuario datosU, int operacion)
        {
            string resultado = "OK";
            bool huboAlgunError = false;

            // This first switch only rejects operation codes this method does not handle, before
            // any system is queried. Adding a new write operation requires a case here as well.
            switch (operacion)
            {
                case (int)GestorPadre.OperacionG.Crear:
                    break;
                case (int)GestorPadre.OperacionG.Modificar:
                    break;
                case (int)GestorPadre.OperacionG.Transferir:
                    break;
                case (int)GestorPadre.OperacionG.Retirar:
                    break;
                case (int)GestorPadre.OperacionG.Estado:
                    break;
                case (int)GestorPadre.OperacionG.Cambiar:
                    break;
                case (int)GestorPadre.OperacionG.CambiarA:
                    break;
                default:
                    throw new Exception("error de programacion, la operacion no es valida");
            }



            try
            {
                // The code and identification are reconciled across the three systems first, so
                // the existence check below uses the resolved CodigoUsuario rather than just what
                // the caller passed.
                DoCodMatchId(datosU);

                // The result is true only when the user exists in all three systems. Creation is
                // refused if that holds, yet it still proceeds when the user exists in only some
                // of them. Every other operation is refused unless the user exists in all three.
                bool existeAlguno = ExisteUsuario(datosU.CodigoUsuario, true);
                // Every write path runs inside this scope, and the three managers are enlisted as
                // durable resources under the same identifier, so the directory and both databases
                // commit or roll back together. If scope.Complete is not reached because of an
                // exception, the managers get a rollback notification instead of a commit.
                using (TransactionScope scope = new TransactionScope())
                {
                    switch (operacion)
                    {
                        case (int)GestorPadre.OperacionG.Crear:
                            {
                                if (existeAlguno)
                                {
                                    throw new Exception("El Usuario ya existe en todos o alguno de los sistemas");
                                }

                                // A code is generated only when none was given or found by
                                // DoCodMatchId. A generated code is not checked again for
                                // existence.
                                if (string.IsNullOrEmpty(datosU.CodigoUsuario))
                                {
                                    datosU.CodigoUsuario = GenerarCodigo(datosU.Nombres, datosU.PrimerApellido, datosU.SegundoApellido);
                                }
                            }
                            break;
                        default:
                            {
                                if (!existeAlguno)
                                {
                                    throw new Exception("El Usuario no existe en todos o en alguno de los sistemas");
                                }
                            }
                            break;
                    }

                    // Creation and automatic reset are the only operations that generate a
                    // password. It is stored in datosU.Password before the managers receive
                    // datosU, so all three systems get the same plain value.
                    if (operacion == (int)GestorPadre.OperacionG.Crear ||
                        operacion == (int)GestorPadre.OperacionG.CambiarA)
                    {
                        GeneradorPassword gp = new GeneradorPassword();
                        datosU.Password = gp.Generador();

                        Zendanex.Framework.Security.Encryption.TripleDESEncryption s = new Zendanex.Framework.Security.Encryption.TripleDESEncryption();
                        resultado = s.Encrypt(datosU.Password);
                    }

                    //Instancias de los gestores que crearan las transacciones
                    GestorPadre gestorSieweb = new GestionBDSieweb();
                    gestorSieweb.datosUsuario(datosU);

                    GestorPadre gestorBD = new GestionBD();
                    gestorBD.datosUsuario(datosU);

                    GestorPadre gestorAD = new GestionAD();
                    gestorAD.datosUsuario(datosU);

                    //Estableciendo el Tipo de Operacion
                    GestorPadre.tipoOperacion = operacion;

                    Guid identifierNotification = Guid.NewGuid();
                    // The notification Guid is logged before enlistment, so a failed commit can be
                    // traced back to this user and operation through the same identifier used for
                    // the three enlistments.
                    Util.Preparar_resultadoOperacion(false, identifierNotification.ToString(), contexto, datosU.CodigoUsuario, operacion, contexto);

                    //Agregando las transacciones de los gestores
                    System.Transactions.Transaction.Current.EnlistDurable(identifierNotification, gestorBD, EnlistmentOptions.EnlistDuringPrepareRequired);
                    System.Transactions.Transaction.Current.EnlistDurable(identifierNotification, gestorSieweb, EnlistmentOptions.EnlistDuringPrepareRequired);
                    System.Transactions.Transaction.Current.EnlistDurable(identifierNotification, gestorAD, EnlistmentOptions.EnlistDuringPrepareRequired);

                    //Completando la transaccion
                    scope.Complete();
                }
            }
            catch (Exception ex)
            {
                huboAlgunError = true;
                Util.Preparar_resultadoOperacion(true, ex.Message, contexto, datosU.CodigoUsuario, operacion, contexto);
            }
            finally
            {
                Util.LogSucesos();
            }

            if (huboAlgunError)
            {
                resultado = "Error";
            }
            else if (operacion == (int)GestorPadre.OperacionG.Crear ||
                     operacion == (int)GestorPadre.OperacionG.CambiarA)
            {
                // On success the encrypted password replaces "OK" as the return value, only for
                // Crear and CambiarA. Any failure returns "Error" and never a password, even one
                // generated before the exception.
                Zendanex.Framework.Security.Encryption.TripleDESEncryption s = new Zendanex.Framework.Security.Encryption.TripleDESEncryption();
                resultado = s.Encrypt(datosU.Password);
            }
            
            return resultado;
        }


        /// <summary>
        /// Generador de codigo de Usuario 
        /// </summary>
        /// <param name="nombres"></param>
        /// <param name="papellido"></param>
        /// <param name="sapellido"></param>
        /// <returns></returns>
        private string GenerarCodigo(string nombres, string papellido, string sapellido)
        {
            // The code is the first two characters of the trimmed given names followed by the
            // first surname, cut to 10 characters and upper-cased. For example, "Ana" with
            // "Rodriguezperez" gives "ANRODRIGUEZPEREZ" cut to "ANRODRIGUE". The second surname is
            // not used. Given names shorter than two characters make Substring throw, and a null
            // name throws before that.
            string resultado;
            nombres = nombres.Trim(' ');
            resultado = nombres.Substring(0, 2) + papellido;
            if (resultado.Length > 10)
            {
                resultado = resultado.Substring(0, 10);
            }
            return resultado.ToUpper();
        }
        
        /// <summary>
        /// Recupera todos los mensajes emitidos en la sesion 
        /// </summary>
        /// <returns></returns>
        public string GetXMLResultados()
        {
            return Util.GetXMLResultadoOperacion();
        }


        /// <summary>
        /// Revisa si una cuenta ya existe
        /// </summary>
        /// <returns></returns>
        private bool ExisteUsuario(string codigoU, bool doLog)
        {
            if (string.IsNullOrEmpty(codigoU))
            {
                return false;
            }

            GestorPadre gestorAD = new GestionAD();
            GestorPadre gestorSQL = new GestionBD();
            GestorPadre gestorSWeb = new GestionBDSieweb();

            bool resultadoAD = gestorAD.ExisteUsuario(codigoU);
            bool resultadoSqlServer = gestorSQL.ExisteUsuario(codigoU);
            bool resultadoSWeb = gestorSWeb.ExisteUsuario(codigoU);

            // When the user is missing from any system, the per-system result is logged, but only
            // if doLog is set. An empty code counts as not existing and skips all lookups.
            if (resultadoAD && resultadoSqlServer && resultadoSWeb)
            {
                return true;
            }
            else
            {
                if (doLog)
                {
                    string mensaje = "\nEl usario " + ((resultadoAD) ? "Si" : "NO") + " existe en " + gestorAD.NombreSistema;
                    mensaje += "\nEl usario " + ((resultadoSWeb) ? "Si" : "NO") + " existe en " + gestorSWeb.NombreSistema;
                    mensaje += "\nEl usario " + ((resultadoSqlServer) ? "Si" : "NO") + " existe en " + gestorSQL.NombreSistema;
                    Util.Preparar_resultadoOperacion(false, mensaje, contexto, codigoU, (int)GestorPadre.OperacionG.Ninguna, contexto);
                }
                return false;
            }
        }

        /// <summary>
        /// verifica compatibilidad de la identificacion con el codigo de usuario 
        /// bajo la informacion de los origenes de datos 
        /// </summary>
        /// <param name="datosU"></param>
        private void DoCodMatchId(DatosUsuario datosU)
        {
            // The code and identification are each looked up in all three systems. When both the
            // given value and the stored value are present they must match, ignoring case. When no
            // stored value is found, the given value is kept. At the end datosU holds the stored
            // values, upper-cased, whenever they exist.
            string codigoUS = GetCodigoUsuario(datosU.IdUsuario).ToUpper();
            if (!string.IsNullOrEmpty(datosU.CodigoUsuario) && !string.IsNullOrEmpty(codigoUS))
            {
                if (codigoUS != datosU.CodigoUsuario.ToUpper())
                {
                    throw new Exception("Inconsistencia en datos (codigo de usuario e identificacion no compatibles)");
                }
            }
            else if (string.IsNullOrEmpty(codigoUS))
            {
                 codigoUS = datosU.CodigoUsuario;
            }

            string idUS = GetIdUsuario(codigoUS).ToUpper();
            if (!string.IsNullOrEmpty(datosU.IdUsuario) && !string.IsNullOrEmpty(idUS))
            {
                if (idUS != datosU.IdUsuario.ToUpper())
                {
                    throw new Exception("Inconsistencia en datos (codigo de usuario e identificacion no compatibles)");
                }
            }
            else if (string.IsNullOrEmpty(idUS))
            {
                idUS = datosU.IdUsuario;
            }
            datosU.IdUsuario = idUS;
            datosU.CodigoUsuario = codigoUS;
        }
        
        /// <summary>
        /// obtiene el ID del usuario bajo una consulta 
        /// a los tres origenes de da tos bajo el codigo de usuario
        /// </summary>
        /// <param name="codigoU"></param>
        /// <returns></returns>
        private string GetIdUsuario(string codigoU)
        {
            return GetCodId(codigoU, ConsultaId);
        }

        /// <summary>
        /// obtiene el codigo del usuario bajo una consulta 
        /// a los tres origenes de da tos bajo el id de usuario
        /// </summary>
        /// <param name="idUsuario"></param>
        /// <returns></returns>
        private string GetCodigoUsuario(string idUsuario)
        {
            return GetCodId(idUsuario, ConsultaCodigo);
        }

        /// <summary>
        /// obtiene la pareja codigo e identidad bajo una consulta 
        /// a los tres origenes de da tos bajo un tipo de consulta
        /// </summary>
        /// <param name="key"></param>
        /// <returns></returns>
        /// <remarks>0 'Cod', 1 'Id'</remarks>
        private string GetCodId(string key, int tipoConsulta)
        {
            // The same key is queried in AD, BD and Sieweb, in that order. Empty answers are
            // ignored. All non-empty answers must be equal, or an exception is thrown. If all
            // three are empty the result is an empty string. Any tipoConsulta other than
            // ConsultaId or ConsultaCodigo also gives an empty string.
            List<string> listaCodId = new List<string>();
            switch(tipoConsulta)
            {
                case ConsultaId:
                    {
                        listaCodId.Add(new GestionAD().GetIdUsuario(key).ToUpper());
                        listaCodId.Add(new GestionBD().GetIdUsuario(key).ToUpper());
                        listaCodId.Add(new GestionBDSieweb().GetIdUsuario(key).ToUpper());
                    }
                    break;
                case ConsultaCodigo:
                    {
                        listaCodId.Add(new GestionAD().GetCodigoUsuario(key).ToUpper());
                        listaCodId.Add(new GestionBD().GetCodigoUsuario(key).ToUpper());
                        listaCodId.Add(new GestionBDSieweb().GetCodigoUsuario(key).ToUpper());
                    }
                    break;
            }
            string defaultValue = string.Empty;
            foreach (string newValue in listaCodId)
            {
                if (!string.IsNullOrEmpty(newValue))
                {
                    if (!string.IsNullOrEmpty(defaultValue))
                    {
                        if (defaultValue != newValue)
                        {
                            throw new Exception("la informacion en las diferentes bases de datos no es compatible");
                        }
                    }
                    else
                    {
                        defaultValue = newValue;
                    }
                }
            }
            
            return defaultValue;
        }
    }

    /// <summary>
    /// Gestion de operaciones BD Sieweb
    /// </summary>
    public class GestionBDSieweb : GestorPadre
    {
        private const string NombreSistemaT = "SIEWEB";

        /// <summary>
        /// Both the user access object and the manager are built with the same system name, and
        /// that name is what ListarGrupos and ModificarGrupos compare against.
        /// </summary>
        public GestionBDSieweb() :
            base(new UsuarioBDSieweb(GestionBDSieweb.NombreSistemaT), GestionBDSieweb.NombreSistemaT)
        { }
    }
}
