namespace Zendanex.GUWCF.Seguridad.GU.BusinessL
{
    using System;
    using System.Collections;
    using System.Data;

    /// <summary>
    /// Clase que almacena todos los datos del usuario
    /// </summary>
    public class DatosUsuario
    {
        /// <summary>
        /// identificador provisional que genera la capa de negocio que no es el codigo del usuario
        /// que genera este sistema
        /// </summary>
        private string idUsuario;

        /// <summary>
        /// nombres del usuario
        /// </summary>
        private string nombres;

        /// <summary>
        /// primer apellido del usuario
        /// </summary>
        private string primerApellido;

        /// <summary>
        /// segundo apellido del usuario
        /// </summary>
        private string segundoApellido;

        /// <summary>
        /// email del usuario
        /// </summary>
        private string email;

        /// <summary>
        /// clave del usuario
        /// </summary>
        private string password;

        /// <summary>
        /// fecha de cambio de clave
        /// </summary>
        private DateTime? fechaCambio;

        /// <summary>
        /// fecha en la que se registro al usuario
        /// </summary>
        private DateTime? fechaRegistro;
        
        /// <summary>
        /// tipo de registro del empleado 1-opcional y 2- obligatoria
        /// </summary>
        private int? tipoRegistro;

        /// <summary>
        /// identificador de estado del empleado
        /// </summary>
        private string idEstadoEmpleado;

        /// <summary>
        /// Fecha en la que ingreso el empleado en la compañia
        /// </summary>
        private DateTime? fechaIngresoEmpleado;

        /// <summary>
        /// Bandera que indica el cambio de cargo
        /// </summary>
        private string cambioCargo;

        /// <summary>
        /// Identificador del proceso administrativo
        /// </summary>
        private string macroProceso;

        /// <summary>
        /// Descripcion del macroproceso administrativo
        /// </summary>
        private string macroProcesoDescr;

        /// <summary>
        /// identificador del proceso administrativo
        /// </summary>
        private string proceso;

        /// <summary>
        /// descripcion del proceso administrativo
        /// </summary>
        private string procesoDescr;

        /// <summary>
        /// identificador del subproceso administrativo
        /// </summary>
        private string subpr;

        /// <summary>
        /// descripcion del subproceso administrativo
        /// </summary>
        private string subprDescr;

        /// <summary>
        /// identificador del cargo administrativo
        /// </summary>
        private string idCargoServ;

        /// <summary>
        /// nombre del cargo administrativo
        /// </summary>
        private string nombreCargoServ;

        /// <summary>
        /// identificador del pais administrativo
        /// </summary>
        private string idPais;
        
        /// <summary>
        /// identificador de la ciudad administrativo
        /// </summary>
        private string idCiudad;

        /// <summary>
        /// identificador del cen3 administrativo
        /// </summary>
        private string cen3;

        /// <summary>
        /// descripcion del cen3 administrativo
        /// </summary>
        private string cen3Descr;

        /// <summary>
        /// -- es la empresa que ocupa el equipo del trabajador
        /// </summary>
        private string empresa;
        
        /// <summary>
        /// --nuevo campo para descripcion del registro  ''--P''->previo , ''--D''-> definitivo
        /// </summary>
        private string establecimiento;

        /// <summary>
        /// direccion del empleado
        /// </summary>
        private string direccionEmpleado;

        /// <summary>
        /// telefono del empleado
        /// </summary>
        private string telefonoEmpleado;

        /// <summary>
        /// codigo de usuario
        /// </summary>
        private string codigoUsuario;

        /// <summary>
        /// fecha de caducidad por periodos de la contraceña
        /// </summary>
        private DateTime? caducidad;

        /// <summary>
        /// marca con 1 activa -->debe cambiar la contraceña al ingreso y 0 no lo debe cambiar al ingreso
        /// </summary>
        private int? cambioContrasena;

        /// <summary>
        /// con 0 marca permitido para acceder al sistema y con 1 marca bloqueado para acceder al sistema
        /// </summary>
        private int? bloqueado;

        /// <summary>
        /// cantidad de dias en los que se debe de cambiar de contrasena
        /// </summary>
        private string cambioDias;

        /// <summary>
        /// Centro de planilla o punto de servicio
        /// </summary>
        private string puntoServicio;

        /// <summary>
        /// Estado del empleado
        /// </summary>
        private string estado;

        /// <summary>
        /// Categorias de estados del empleado
        /// </summary>
        private string catEstado;

        /// <summary>
        /// area del empleado
        /// </summary>
        private string area;
        
        /// <summary>
        /// id del sistema cliente al que esta asociado por defecto
        /// </summary>
        private string idCliente;

        /// <summary>
        /// 1->activo 0-> inactivo
        /// </summary>
        private int? activar;

        /// <summary>
        /// fecha de inicio de actividad de usuario
        /// </summary>
        private DateTime? fechaInicio;

        /// <summary>
        /// fecha de caducidad del usuario
        /// </summary>
        private DateTime? fechaFinal;

        /// <summary>
        /// Grupos a los que pertenece el usuario
        /// </summary>
        private GruposSistema grupos;

        /// <summary>
        /// horario que posee el usuario
        /// </summary>
        private HorarioUsuario horario;

        /// <summary>
        /// unidad organizacional del usuario
        /// </summary>
        private string unidadOrganizacional;

        /// <summary>
        /// string serializado, necesario para webservices cuando no se quieren enviar por separado
        /// el manejo de grupos u horarios
        /// </summary>
        private string tagString;
        
        /// <summary>
        /// Gets or sets IdUsuario.
        /// </summary>
        public string IdUsuario 
        {
            get
            {
                return this.idUsuario;
            }
            
            set
            {
                this.idUsuario = value;
            }
        }

        /// <summary>
        /// Gets or sets Nombres.
        /// </summary>
        public string Nombres 
        {
            get
            {
                return this.nombres;
            }
            
            set
            {
                this.nombres = value;
            }
        }

        /// <summary>
        /// Gets or sets PrimerApellido.
        /// </summary>
        public string PrimerApellido 
        {
            get
            {
                return this.primerApellido;
            }
            
            set
            {
                this.primerApellido = value;
            }
        }

        /// <summary>
        /// Gets or sets SegundoApellido.
        /// </summary>
        public string SegundoApellido 
        {
            get
            {
                return this.segundoApellido;
            }
            
            set
            {
                this.segundoApellido = value;
            }
        }

        /// <summary>
        /// Gets or sets Email.
        /// </summary>
        public string Email 
        {
            get
            {
                return this.email;
            }
            
            set
            {
                this.email = value;
            }
        }

        /// <summary>
        /// Gets or sets Password.
        /// </summary>
        public string Password 
        {
            // The value is stored and returned exactly as given, with no transformation in this
            // class.
            get
            {
                return this.password;
            }
            
            set
            {
                this.password = value;
            }
        }

        /// <summary>
        /// Gets or sets FechaCambio.
        /// </summary>
        public DateTime? FechaCambio 
        {
            get
            {
                return this.fechaCambio;
            }
            
            set
            {
                this.fechaCambio = value;
            }
        }

        /// <summary>
        /// Gets or sets FechaRegistro.
        /// </summary>
        public DateTime? FechaRegistro 
        {
            get
            {
                return this.fechaRegistro;
            }
            
            set
            {
                this.fechaRegistro = value;
            }
        }
        
        /// <summary>
        /// Gets or sets TipoRegistro.
        /// </summary>
        public int? TipoRegistro 
        {
            get
            {
                return this.tipoRegistro;
            }
            
            set
            {
                this.tipoRegistro = value;
            }
        }

        /// <summary>
        /// Gets or sets IdEstadoEmpleado.
        /// </summary>
        public string IdEstadoEmpleado 
        {
            get
            {
                return this.idEstadoEmpleado;
            }
            
            set
            {
                this.idEstadoEmpleado = value;
            }
        }

        /// <summary>
        /// Gets or sets FechaIngresoEmpleado.
        /// </summary>
        public DateTime? FechaIngresoEmpleado 
        {
            get
            {
                return this.fechaIngresoEmpleado;
            }
            
            set
            {
                this.fechaIngresoEmpleado = value;
            }
        }

        /// <summary>
        /// Gets or sets CambioCargo.
        /// </summary>
        public string CambioCargo 
        {
            get
            {
                return this.cambioCargo;
            }
            
            set
            {
                this.cambioCargo = value;
            }
        }

        /// <summary>
        /// Gets or sets MacroProceso.
        /// </summary>
        public string MacroProceso 
        {
            get
            {
                return this.macroProceso;
            }
            
            set
            {
                this.macroProceso = value;
            }
        }

        /// <summary>
        /// Gets or sets MacroProcesoDescr.
        /// </summary>
        public string MacroProcesoDescr 
        {
            get
            {
                return this.macroProcesoDescr;
            }
            
            set
            {
                this.macroProcesoDescr = value;
            }
        }

        /// <summary>
        /// Gets or sets Proceso.
        /// </summary>
        public string Proceso 
        {
            get
            {
                return this.proceso;
            }
            
            set
            {
                this.proceso = value;
            }
        }

        /// <summary>
        /// Gets or sets ProcesoDescr.
        /// </summary>
        public string ProcesoDescr 
        {
            get
            {
                return this.procesoDescr;
            }
            
            set
            {
                this.procesoDescr = value;
            }
        }

        /// <summary>
        /// Gets or sets Subpr.
        /// </summary>
        public string Subpr 
        {
            get
            {
                return this.subpr;
            }
            
            set
            {
                this.subpr = value;
            }
        }

        /// <summary>
        /// Gets or sets SubprDescr.
        /// </summary>
        public string SubprDescr 
        {
            get
            {
                return this.subprDescr;
            }
            
            set
            {
                this.subprDescr = value;
            }
        }

        /// <summary>
        /// Gets or sets IdCargoServ.
        /// </summary>
        public string IdCargoServ 
        {
            get
            {
                return this.idCargoServ;
            }
            
            set
            {
                this.idCargoServ = value;
            }
        }

        /// <summary>
        /// Gets or sets NombreCargoServ.
        /// </summary>
        public string NombreCargoServ 
        {
            get
            {
                return this.nombreCargoServ;
            }
            
            set
            {
                this.nombreCargoServ = value;
            }
        }

        /// <summary>
        /// Gets or sets IdPais.
        /// </summary>
        public string IdPais 
        {
            get
            {
                return this.idPais;
            }
            
            set
            {
                this.idPais = value;
            }
        }

        /// <summary>
        /// Gets or sets IdCiudad.
        /// </summary>
        public string IdCiudad 
        {
            get
            {
                return this.idCiudad;
            }
            
            set
            {
                this.idCiudad = value;
            }
        }

        /// <summary>
        /// Gets or sets Cen3.
        /// </summary>
        public string Cen3 
        {
            get
            {
                return this.cen3;
            }
            
            set
            {
                this.cen3 = value;
            }
        }

        /// <summary>
        /// Gets or sets Cen3Descr.
        /// </summary>
        public string Cen3Descr 
        {
            get
            {
                return this.cen3Descr;
            }
            
            set
            {
                this.cen3Descr = value;
            }
        }

        /// <summary>
        /// Gets or sets Empresa.
        /// </summary>
        public string Empresa 
        {
            get
            {
                return this.empresa;
            }
            
            set
            {
                this.empresa = value;
            }
        }

        /// <summary>
        /// Gets or sets Establecimiento.
        /// </summary>
        public string Establecimiento 
        {
            get
            {
                return this.establecimiento;
            }
            
            set
            {
                this.establecimiento = value;
            }
        }

        /// <summary>
        /// Gets or sets DireccionEmpleado.
        /// </summary>
        public string DireccionEmpleado 
        {
            get
            {
                return this.direccionEmpleado;
            }
            
            set
            {
                this.direccionEmpleado = value;
            }
        }

        /// <summary>
        /// Gets or sets TelefonoEmpleado.
        /// </summary>
        public string TelefonoEmpleado 
        {
            get
            {
                return this.telefonoEmpleado;
            }
            
            set
            {
                this.telefonoEmpleado = value;
            }
        }
        
        /// <summary>
        /// Gets or sets CodigoUsuario.
        /// </summary>
        public string CodigoUsuario 
        {
            get
            {
                return this.codigoUsuario;
            }
            
            set
            {
                this.codigoUsuario = value;
            }
        }

        /// <summary>
        /// Gets or sets Caducidad.
        /// </summary>
        public DateTime? Caducidad 
        {
            get
            {
                return this.caducidad;
            }
            
            set
            {
                this.caducidad = value;
            }
        }

        /// <summary>
        /// Gets or sets CambioContrasena.
        /// </summary>
        public int? CambioContrasena 
        {
            get
            {
                return this.cambioContrasena;
            }
            
            set
            {
                this.cambioContrasena = value;
            }
        }

        /// <summary>
        /// Gets or sets Bloqueado.
        /// </summary>
        public int? Bloqueado 
        {
            get
            {
                return this.bloqueado;
            }
            
            set
            {
                this.bloqueado = value;
            }
        }

        /// <summary>
        /// Gets or sets CambioDias.
        /// </summary>
        public string CambioDias 
        {
            get
            {
                return this.cambioDias;
            }
            
            set
            {
                this.cambioDias = value;
            }
        }

        /// <summary>
        /// Gets or sets PuntoServicio.
        /// </summary>
        public string PuntoServicio 
        {
            get
            {
                return this.puntoServicio;
            }
            
            set
            {
                this.puntoServicio = value;
            }
        }

        /// <summary>
        /// Gets or sets Estado.
        /// </summary>
        public string Estado 
        {
            get
            {
                return this.estado;
            }
            
            set
            {
                this.estado = value;
            }
        }

        /// <summary>
        /// Gets or sets CatEstado.
        /// </summary>
        public string CatEstado 
        {
            get
            {
                return this.catEstado;
            }
            
            set
            {
                this.catEstado = value;
            }
        }

        /// <summary>
        /// Gets or sets Area.
        /// </summary>
        public string Area 
        {
            get
            {
                return this.area;
            }
            
            set
            {
                this.area = value;
            }
        }

        /// <summary>
        /// Gets or sets IdCliente.
        /// </summary>
        public string IdCliente 
        {
            get
            {
                return this.idCliente;
            }
            
            set
            {
                this.idCliente = value;
            }
        }

        /// <summary>
        /// Gets or sets Activar.
        /// </summary>
        public int? Activar 
        {
            get
            {
                return this.activar;
            }
            
            set
            {
                this.activar = value;
            }
        }

        /// <summary>
        /// Gets or sets FechaInicio.
        /// </summary>
        public DateTime? FechaInicio 
        {
            get
            {
                return this.fechaInicio;
            }
            
            set
            {
                this.fechaInicio = value;
            }
        }

        /// <summary>
        /// Gets or sets FechaFinal.
        /// </summary>
        public DateTime? FechaFinal 
        {
            get
            {
                return this.fechaFinal;
            }
            
            set
            {
                this.fechaFinal = value;
            }
        }
        
        /// <summary>
        /// obtiene horario y settea horario
        /// </summary>
        public HorarioUsuario Horario 
        {
            // Returns the same instance that was set, so changes made through it by a caller are
            // seen by every holder of this object.
            get
            {
                return this.horario;
            }
            
            set
            {
                this.horario = value;
            }
        }

        /// <summary>
        /// obtiene grupos y setea grupos
        /// </summary>
        public GruposSistema Grupos 
        {
            // Returns the same instance that was set, so group changes made by a caller affect
            // this user's data directly.
            get
            {
                return this.grupos;
            }
            
            set
            {
                this.grupos = value;
            }
        }

        /// <summary>
        /// Gets or sets UnidadOrganizacional.
        /// </summary>
        public string UnidadOrganizacional 
        {
            get
            {
                return this.unidadOrganizacional;
            }
            
            set
            {
                this.unidadOrganizacional = value;
            }
        }

        /// <summary>
        /// Gets or sets TagString.
        /// </summary>
        public string TagString 
        {
            // Holds serialized text as given. This class never parses it or keeps it in step with
            // Grupos or Horario.
            get
            {
                return this.tagString;
            }
            
            set
            {
                this.tagString = value;
            }
        }

        /// <summary>
        /// Llena los datos del usuario a partir de una fila de datos.
        /// </summary>
        /// <param name="drDatos">fila con los datos del usuario</param>
        /// <param name="mapeoNombresCampos">relacion entre el nombre de la propiedad y el nombre de la columna</param>
        public void Fill(DataRow drDatos, Hashtable mapeoNombresCampos)
        {
            // Any exception raised while reading the row is replaced by one generic Exception with
            // a fixed message. Callers cannot tell a missing column from a failed conversion, and
            // the original exception is not attached.
            try
            {
                object tr;
                // Only properties whose name is a key in the map are read. The rest keep whatever
                // value they already had, so filling an instance that was used before can mix old
                // and new data.
                if (mapeoNombresCampos.ContainsKey("CodigoUsuario"))
                {
                    // The map gives the column name for each property. If that column is not in
                    // the row, the DataRow indexer throws, and the catch below turns that into the
                    // generic exception.
                    tr = drDatos[(string)mapeoNombresCampos["CodigoUsuario"]];
                    // DBNull becomes null. Any other value is stored through ToString, so a
                    // numeric or date column arrives as its text form.
                    this.CodigoUsuario = tr == System.DBNull.Value ? null : tr.ToString();
                }
                if (mapeoNombresCampos.ContainsKey("Nombres"))
                {
                    tr = drDatos[(string)mapeoNombresCampos["Nombres"]];
                    this.Nombres = tr == System.DBNull.Value ? null : tr.ToString();
                }
                if (mapeoNombresCampos.ContainsKey("PrimerApellido"))
                {
                    tr = drDatos[(string)mapeoNombresCampos["PrimerApellido"]];
                    this.PrimerApellido = tr == System.DBNull.Value ? null : tr.ToString();
                }
                // Date columns keep null for DBNull. Otherwise Convert.ToDateTime returns a
                // DateTime value unchanged and parses a string with the current culture.
                if (mapeoNombresCampos.ContainsKey("Caducidad"))
                {
                    tr = drDatos[(string)mapeoNombresCampos["Caducidad"]];
                    if (tr == System.DBNull.Value)
                    {
                        this.Caducidad = null;
                    }
                    else
                    {
                       // A value that is neither a date nor a parsable string makes
                       // Convert.ToDateTime throw. That ends the whole fill through the catch
                       // block.
                       this.Caducidad=Convert.ToDateTime(tr);
                    }
                }
                // Integer flags go through Convert.ToInt32. It accepts numbers and numeric
                // strings, and it rounds fractional values to the nearest even integer: 2.5
                // becomes 2 and 3.5 becomes 4.
                if (mapeoNombresCampos.ContainsKey("CambioContrasena"))
                {
                    tr = drDatos[(string)mapeoNombresCampos["CambioContrasena"]];
                    if (tr == System.DBNull.Value)
                    {
                        this.CambioContrasena = null;
                    }
                    else
                    {
                       // A value outside the Int32 range throws OverflowException here, so the
                       // fill stops at this property.
                       this.CambioContrasena=Convert.ToInt32(tr);
                    }
                }
                // By the field's own comment, 0 means access allowed and 1 means blocked. No range
                // check is made, so any other integer is stored as it comes.
                if (mapeoNombresCampos.ContainsKey("Bloqueado"))
                {
                    tr = drDatos[(string)mapeoNombresCampos["Bloqueado"]];
                    if (tr == System.DBNull.Value)
                    {
                        this.Bloqueado = null;
                    }
                    else
                    {
                       this.Bloqueado=Convert.ToInt32(tr);
                    }
                }
                // The number of days is kept as text and is not converted, so a non-numeric value
                // is stored without error.
                if (mapeoNombresCampos.ContainsKey("CambioDias"))
                {
                    tr = drDatos[(string)mapeoNombresCampos["CambioDias"]];
                    this.CambioDias = tr == System.DBNull.Value ? null : tr.ToString();
                }
                
                if (mapeoNombresCampos.ContainsKey("FechaIngresoEmpleado"))
                {
                    tr = drDatos[(string)mapeoNombresCampos["FechaIngresoEmpleado"]];
                    if (tr == System.DBNull.Value)
                    {
                        this.FechaIngresoEmpleado = null;
                    }
                    else
                    {
                       this.FechaIngresoEmpleado=Convert.ToDateTime(tr);
                    }
                }
                if (mapeoNombresCampos.ContainsKey("PuntoServicio"))
                {
                    tr = drDatos[(string)mapeoNombresCampos["PuntoServicio"]];
                    this.PuntoServicio = tr == System.DBNull.Value ? null : tr.ToString();
                }
                if (mapeoNombresCampos.ContainsKey("Estado"))
                {
                    tr = drDatos[(string)mapeoNombresCampos["Estado"]];
                    this.Estado = tr == System.DBNull.Value ? null : tr.ToString();
                }
                if (mapeoNombresCampos.ContainsKey("CatEstado"))
                {
                    tr = drDatos[(string)mapeoNombresCampos["CatEstado"]];
                    this.CatEstado = tr == System.DBNull.Value ? null : tr.ToString();
                }
                if (mapeoNombresCampos.ContainsKey("Area"))
                {
                    tr = drDatos[(string)mapeoNombresCampos["Area"]];
                    this.Area = tr == System.DBNull.Value ? null : tr.ToString();
                }
                if (mapeoNombresCampos.ContainsKey("IdCliente"))
                {
                    tr = drDatos[(string)mapeoNombresCampos["IdCliente"]];
                    this.IdCliente = tr == System.DBNull.Value ? null : tr.ToString();
                }
                if (mapeoNombresCampos.ContainsKey("Email"))
                {
                    tr = drDatos[(string)mapeoNombresCampos["Email"]];
                    this.Email = tr == System.DBNull.Value ? null : tr.ToString();
                }
                // By the field's own comment, 1 means active and 0 means inactive. No other value
                // is rejected here.
                if (mapeoNombresCampos.ContainsKey("Activar"))
                {
                    tr = drDatos[(string)mapeoNombresCampos["Activar"]];
                    if (tr == System.DBNull.Value)
                    {
                        this.Activar = null;
                    }
                    else
                    {
                       this.Activar=Convert.ToInt32(tr);
                    }
                }
                if (mapeoNombresCampos.ContainsKey("FechaInicio"))
                {
                    tr = drDatos[(string)mapeoNombresCampos["FechaInicio"]];
                    if (tr == System.DBNull.Value)
                    {
                        this.FechaInicio = null;
                    }
                    else
                    {
                       this.FechaInicio=Convert.ToDateTime(tr);
                    }
                }
                if (mapeoNombresCampos.ContainsKey("FechaFinal"))
                {
                    tr = drDatos[(string)mapeoNombresCampos["FechaFinal"]];
                    if (tr == System.DBNull.Value)
                    {
                        this.FechaFinal = null;
                    }
                    else
                    {
                       this.FechaFinal=Convert.ToDateTime(tr);
                    }
                }
                // Each property is read independently of the others, so the order of these blocks
                // does not change the result. The only exception is which failure stops the fill
                // first.
                if (mapeoNombresCampos.ContainsKey("IdUsuario"))
                {
                    tr = drDatos[(string)mapeoNombresCampos["IdUsuario"]];
                    this.IdUsuario = tr == System.DBNull.Value ? null : tr.ToString();
                }                        
                if (mapeoNombresCampos.ContainsKey("FechaCambio"))
                {
                    tr = drDatos[(string)mapeoNombresCampos["FechaCambio"]];
                    if (tr == System.DBNull.Value)
                    {
                        this.FechaCambio = null;
                    }
                    else
                    {
                       this.FechaCambio=Convert.ToDateTime(tr);
                    }
                }
                if (mapeoNombresCampos.ContainsKey("FechaRegistro"))
                {
                    tr = drDatos[(string)mapeoNombresCampos["FechaRegistro"]];
                    if (tr == System.DBNull.Value)
                    {
                        this.FechaRegistro = null;
                    }
                    else
                    {
                       this.FechaRegistro=Convert.ToDateTime(tr);
                    }
                }
                
                // By the field's own comment, 1 means optional and 2 means mandatory. This method
                // does not enforce that range.
                if (mapeoNombresCampos.ContainsKey("TipoRegistro"))
                {
                    tr = drDatos[(string)mapeoNombresCampos["TipoRegistro"]];
                    if (tr == System.DBNull.Value)
                    {
                        this.TipoRegistro = null;
                    }
                    else
                    {
                       this.TipoRegistro=Convert.ToInt32(tr);
                    }
                }
                if (mapeoNombresCampos.ContainsKey("IdEstadoEmpleado"))
                {
                    tr = drDatos[(string)mapeoNombresCampos["IdEstadoEmpleado"]];
                    this.IdEstadoEmpleado = tr == System.DBNull.Value ? null : tr.ToString();
                }
                if (mapeoNombresCampos.ContainsKey("CambioCargo"))
                {
                    tr = drDatos[(string)mapeoNombresCampos["CambioCargo"]];
                    this.CambioCargo = tr == System.DBNull.Value ? null : tr.ToString();
                }
                if (mapeoNombresCampos.ContainsKey("MacroProceso"))
                {
                    tr = drDatos[(string)mapeoNombresCampos["MacroProceso"]];
                    this.MacroProceso = tr == System.DBNull.Value ? null : tr.ToString();
                }
                if (mapeoNombresCampos.ContainsKey("MacroProcesoDescr"))
                {
                    tr = drDatos[(string)mapeoNombresCampos["MacroProcesoDescr"]];
                    this.MacroProcesoDescr = tr == System.DBNull.Value ? null : tr.ToString();
                }
                if (mapeoNombresCampos.ContainsKey("Proceso"))
                {
                    tr = drDatos[(string)mapeoNombresCampos["Proceso"]];
                    this.Proceso = tr == System.DBNull.Value ? null : tr.ToString();
                }
                if (mapeoNombresCampos.ContainsKey("ProcesoDescr"))
                {
                    tr = drDatos[(string)mapeoNombresCampos["ProcesoDescr"]];
                    this.ProcesoDescr = tr == System.DBNull.Value ? null : tr.ToString();
                }
                if (mapeoNombresCampos.ContainsKey("Subpr"))
                {
                    tr = drDatos[(string)mapeoNombresCampos["Subpr"]];
                    this.Subpr = tr == System.DBNull.Value ? null : tr.ToString();
                }
                if (mapeoNombresCampos.ContainsKey("SubprDescr"))
                {
                    tr = drDatos[(string)mapeoNombresCampos["SubprDescr"]];
                    this.SubprDescr = tr == System.DBNull.Value ? null : tr.ToString();
                }
                if (mapeoNombresCampos.ContainsKey("IdCargoServ"))
                {
                    tr = drDatos[(string)mapeoNombresCampos["IdCargoServ"]];
                    this.IdCargoServ = tr == System.DBNull.Value ? null : tr.ToString();
                }
                if (mapeoNombresCampos.ContainsKey("NombreCargoServ"))
                {
                    tr = drDatos[(string)mapeoNombresCampos["NombreCargoServ"]];
                    this.NombreCargoServ = tr == System.DBNull.Value ? null : tr.ToString();
                }
                if (mapeoNombresCampos.ContainsKey("IdPais"))
                {
                    tr = drDatos[(string)mapeoNombresCampos["IdPais"]];
                    this.IdPais = tr == System.DBNull.Value ? null : tr.ToString();
                }
                if (mapeoNombresCampos.ContainsKey("IdCiudad"))
                {
                    tr = drDatos[(string)mapeoNombresCampos["IdCiudad"]];
                    this.IdCiudad = tr == System.DBNull.Value ? null : tr.ToString();
                }
                if (mapeoNombresCampos.ContainsKey("Cen3"))
                {
                    tr = drDatos[(string)mapeoNombresCampos["Cen3"]];
                    this.Cen3 = tr == System.DBNull.Value ? null : tr.ToString();
                }
                if (mapeoNombresCampos.ContainsKey("Cen3Descr"))
                {
                    tr = drDatos[(string)mapeoNombresCampos["Cen3Descr"]];
                    this.Cen3Descr = tr == System.DBNull.Value ? null : tr.ToString();
                }
                if (mapeoNombresCampos.ContainsKey("Empresa"))
                {
                    tr = drDatos[(string)mapeoNombresCampos["Empresa"]];
                    this.Empresa = tr == System.DBNull.Value ? null : tr.ToString();
                }
                // Kept as raw text. The field's comment describes the codes it may carry.
                if (mapeoNombresCampos.ContainsKey("Establecimiento"))
                {
                    tr = drDatos[(string)mapeoNombresCampos["Establecimiento"]];
                    this.Establecimiento = tr == System.DBNull.Value ? null : tr.ToString();
                }
                if (mapeoNombresCampos.ContainsKey("SegundoApellido"))
                {
                    tr = drDatos[(string)mapeoNombresCampos["SegundoApellido"]];
                    this.SegundoApellido = tr == System.DBNull.Value ? null : tr.ToString();
                }
                if (mapeoNombresCampos.ContainsKey("DireccionEmpleado"))
                {
                    tr = drDatos[(string)mapeoNombresCampos["DireccionEmpleado"]];
                    this.DireccionEmpleado = tr == System.DBNull.Value ? null : tr.ToString();
                }
                if (mapeoNombresCampos.ContainsKey("TelefonoEmpleado"))
                {
                    tr = drDatos[(string)mapeoNombresCampos["TelefonoEmpleado"]];
                    this.TelefonoEmpleado = tr == System.DBNull.Value ? null : tr.ToString();
                }
                
            }
            catch (Exception)
            {
               // Properties assigned before the failing column keep their new values. The object
               // is left partly filled when this exception is thrown.
               throw new Exception("error de programacion en la obtencion de los datos");
            }
        }
    }
}
