namespace WSVerificarEstadoUsuario.SIEWEB_InfEmpleados {
    using System.Diagnostics;
    using System.Runtime.Serialization;
    using System;
    
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "3.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="ActualizarEmpleados", Namespace="http://schemas.fenrilor.com/2008/07/InfEmpleados")]
    [System.SerializableAttribute()]
    public partial class ActualizarEmpleados : object, System.Runtime.Serialization.IExtensibleDataObject, System.ComponentModel.INotifyPropertyChanged {
        
        [System.NonSerializedAttribute()]
        private System.Runtime.Serialization.ExtensionDataObject extensionDataField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string ID_EMPLEADOField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private System.DateTime FCAMBIOField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private System.DateTime FECHA_REGISTROField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private int TIPO_REGISTROField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string ID_ESTADO_EMPLEADOField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private System.DateTime FECHA_INGRESO_EMPLEADOField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string CAMBIO_CARGOField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string MACRO_PROCESOField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string MACRO_PROCESO_DESCRField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string PROCESOField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string PROCESO_DESCRField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string SUBPRField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string SUBPR_DESCRField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string ID_CARGO_SERVField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string NOMBRE_CARGO_SERVField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string ID_PAISField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string ID_CIUDADField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string CEN3Field;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string CEN3_DESCRField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string EMPRESAField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string ESTABLECIMIENTOField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string NOMBREField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string PRIMER_APELLIDOField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string SEGUNDO_APELLIDOField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string DIRECCION_EMPLEADOField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string TELEFONO_EMPLEADOField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string EMAIL_EMPLEADOField;
        
        private System.ComponentModel.PropertyChangedEventHandler PropertyChangedEvent;
        
        [global::System.ComponentModel.BrowsableAttribute(false)]
        public System.Runtime.Serialization.ExtensionDataObject ExtensionData {
            get {
                return this.extensionDataField;
            }
            set {
                this.extensionDataField = value;
            }
        }

        [global::System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false)]
        public string ID_EMPLEADO {
            get {
                return this.ID_EMPLEADOField;
            }
            set {
                if ((object.ReferenceEquals(this.ID_EMPLEADOField, value) != true)) {
                    this.ID_EMPLEADOField = value;
                    this.RaisePropertyChanged("ID_EMPLEADO");
                }
            }
        }

        [global::System.Runtime.Serialization.DataMemberAttribute(Order=1)]
        public System.DateTime FCAMBIO {
            get {
                return this.FCAMBIOField;
            }
            set {
                if ((this.FCAMBIOField.Equals(value) != true)) {
                    this.FCAMBIOField = value;
                    this.RaisePropertyChanged("FCAMBIO");
                }
            }
        }
        
        [global::System.Runtime.Serialization.DataMemberAttribute(Order=2)]
        public System.DateTime FECHA_REGISTRO {
            get {
                return this.FECHA_REGISTROField;
            }
            set {
                if ((this.FECHA_REGISTROField.Equals(value) != true)) {
                    this.FECHA_REGISTROField = value;
                    this.RaisePropertyChanged("FECHA_REGISTRO");
                }
            }
        }
        
        [global::System.Runtime.Serialization.DataMemberAttribute(Order=3)]
        public int TIPO_REGISTRO {
            get {
                return this.TIPO_REGISTROField;
            }
            set {
                if ((this.TIPO_REGISTROField.Equals(value) != true)) {
                    this.TIPO_REGISTROField = value;
                    this.RaisePropertyChanged("TIPO_REGISTRO");
                }
            }
        }
        
        [global::System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=4)]
        public string ID_ESTADO_EMPLEADO {
            get {
                return this.ID_ESTADO_EMPLEADOField;
            }
            set {
                if ((object.ReferenceEquals(this.ID_ESTADO_EMPLEADOField, value) != true)) {
                    this.ID_ESTADO_EMPLEADOField = value;
                    this.RaisePropertyChanged("ID_ESTADO_EMPLEADO");
                }
            }
        }
        
        [global::System.Runtime.Serialization.DataMemberAttribute(Order=5)]
        public System.DateTime FECHA_INGRESO_EMPLEADO {
            get {
                return this.FECHA_INGRESO_EMPLEADOField;
            }
            set {
                if ((this.FECHA_INGRESO_EMPLEADOField.Equals(value) != true)) {
                    this.FECHA_INGRESO_EMPLEADOField = value;
                    this.RaisePropertyChanged("FECHA_INGRESO_EMPLEADO");
                }
            }
        }
        
        [global::System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=6)]
        public string CAMBIO_CARGO {
            get {
                return this.CAMBIO_CARGOField;
            }
            set {
                if ((object.ReferenceEquals(this.CAMBIO_CARGOField, value) != true)) {
                    this.CAMBIO_CARGOField = value;
                    this.RaisePropertyChanged("CAMBIO_CARGO");
                }
            }
        }
        
        [global::System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=7)]
        public string MACRO_PROCESO {
            get {
                return this.MACRO_PROCESOField;
            }
            set {
                if ((object.ReferenceEquals(this.MACRO_PROCESOField, value) != true)) {
                    this.MACRO_PROCESOField = value;
                    this.RaisePropertyChanged("MACRO_PROCESO");
                }
            }
        }
        
        [global::System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=8)]
        public string MACRO_PROCESO_DESCR {
            get {
                return this.MACRO_PROCESO_DESCRField;
            }
            set {
                if ((object.ReferenceEquals(this.MACRO_PROCESO_DESCRField, value) != true)) {
                    this.MACRO_PROCESO_DESCRField = value;
                    this.RaisePropertyChanged("MACRO_PROCESO_DESCR");
                }
            }
        }
        
        [global::System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=9)]
        public string PROCESO {
            get {
                return this.PROCESOField;
            }
            set {
                if ((object.ReferenceEquals(this.PROCESOField, value) != true)) {
                    this.PROCESOField = value;
                    this.RaisePropertyChanged("PROCESO");
                }
            }
        }
        
        [global::System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=10)]
        public string PROCESO_DESCR {
            get {
                return this.PROCESO_DESCRField;
            }
            set {
                if ((object.ReferenceEquals(this.PROCESO_DESCRField, value) != true)) {
                    this.PROCESO_DESCRField = value;
                    this.RaisePropertyChanged("PROCESO_DESCR");
                }
            }
        }
        
        [global::System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=11)]
        public string SUBPR {
            get {
                return this.SUBPRField;
            }
            set {
                if ((object.ReferenceEquals(this.SUBPRField, value) != true)) {
                    this.SUBPRField = value;
                    this.RaisePropertyChanged("SUBPR");
                }
            }
        }
        
        [global::System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=12)]
        public string SUBPR_DESCR {
            get {
                return this.SUBPR_DESCRField;
            }
            set {
                if ((object.ReferenceEquals(this.SUBPR_DESCRField, value) != true)) {
                    this.SUBPR_DESCRField = value;
                    this.RaisePropertyChanged("SUBPR_DESCR");
                }
            }
        }
        
        [global::System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=13)]
        public string ID_CARGO_SERV {
            get {
                return this.ID_CARGO_SERVField;
            }
            set {
                if ((object.ReferenceEquals(this.ID_CARGO_SERVField, value) != true)) {
                    this.ID_CARGO_SERVField = value;
                    this.RaisePropertyChanged("ID_CARGO_SERV");
                }
            }
        }
        
        [global::System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=14)]
        public string NOMBRE_CARGO_SERV {
            get {
                return this.NOMBRE_CARGO_SERVField;
            }
            set {
                if ((object.ReferenceEquals(this.NOMBRE_CARGO_SERVField, value) != true)) {
                    this.NOMBRE_CARGO_SERVField = value;
                    this.RaisePropertyChanged("NOMBRE_CARGO_SERV");
                }
            }
        }
        
        [global::System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=15)]
        public string ID_PAIS {
            get {
                return this.ID_PAISField;
            }
            set {
                if ((object.ReferenceEquals(this.ID_PAISField, value) != true)) {
                    this.ID_PAISField = value;
                    this.RaisePropertyChanged("ID_PAIS");
                }
            }
        }
        
        [global::System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=16)]
        public string ID_CIUDAD {
            get {
                return this.ID_CIUDADField;
            }
            set {
                if ((object.ReferenceEquals(this.ID_CIUDADField, value) != true)) {
                    this.ID_CIUDADField = value;
                    this.RaisePropertyChanged("ID_CIUDAD");
                }
            }
        }
        
        [global::System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=17)]
        public string CEN3 {
            get {
                return this.CEN3Field;
            }
            set {
                if ((object.ReferenceEquals(this.CEN3Field, value) != true)) {
                    this.CEN3Field = value;
                    this.RaisePropertyChanged("CEN3");
                }
            }
        }
        
        [global::System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=18)]
        public string CEN3_DESCR {
            get {
                return this.CEN3_DESCRField;
            }
            set {
                if ((object.ReferenceEquals(this.CEN3_DESCRField, value) != true)) {
                    this.CEN3_DESCRField = value;
                    this.RaisePropertyChanged("CEN3_DESCR");
                }
            }
        }
        
        [global::System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=19)]
        public string EMPRESA {
            get {
                return this.EMPRESAField;
            }
            set {
                if ((object.ReferenceEquals(this.EMPRESAField, value) != true)) {
                    this.EMPRESAField = value;
                    this.RaisePropertyChanged("EMPRESA");
                }
            }
        }
        
        [global::System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=20)]
        public string ESTABLECIMIENTO {
            get {
                return this.ESTABLECIMIENTOField;
            }
            set {
                if ((object.ReferenceEquals(this.ESTABLECIMIENTOField, value) != true)) {
                    this.ESTABLECIMIENTOField = value;
                    this.RaisePropertyChanged("ESTABLECIMIENTO");
                }
            }
        }
        
        [global::System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=21)]
        public string NOMBRE {
            get {
                return this.NOMBREField;
            }
            set {
                if ((object.ReferenceEquals(this.NOMBREField, value) != true)) {
                    this.NOMBREField = value;
                    this.RaisePropertyChanged("NOMBRE");
                }
            }
        }
        
        [global::System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=22)]
        public string PRIMER_APELLIDO {
            get {
                return this.PRIMER_APELLIDOField;
            }
            set {
                if ((object.ReferenceEquals(this.PRIMER_APELLIDOField, value) != true)) {
                    this.PRIMER_APELLIDOField = value;
                    this.RaisePropertyChanged("PRIMER_APELLIDO");
                }
            }
        }
        
        [global::System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=23)]
        public string SEGUNDO_APELLIDO {
            get {
                return this.SEGUNDO_APELLIDOField;
            }
            set {
                if ((object.ReferenceEquals(this.SEGUNDO_APELLIDOField, value) != true)) {
                    this.SEGUNDO_APELLIDOField = value;
                    this.RaisePropertyChanged("SEGUNDO_APELLIDO");
                }
            }
        }
        
        [global::System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=24)]
        public string DIRECCION_EMPLEADO {
            get {
                return this.DIRECCION_EMPLEADOField;
            }
            set {
                if ((object.ReferenceEquals(this.DIRECCION_EMPLEADOField, value) != true)) {
                    this.DIRECCION_EMPLEADOField = value;
                    this.RaisePropertyChanged("DIRECCION_EMPLEADO");
                }
            }
        }
        
        [global::System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=25)]
        public string TELEFONO_EMPLEADO {
            get {
                return this.TELEFONO_EMPLEADOField;
            }
            set {
                if ((object.ReferenceEquals(this.TELEFONO_EMPLEADOField, value) != true)) {
                    this.TELEFONO_EMPLEADOField = value;
                    this.RaisePropertyChanged("TELEFONO_EMPLEADO");
                }
            }
        }
        
        [global::System.Runtime.Serialization.DataMemberAttribute(Order=26)]
        public string EMAIL_EMPLEADO {
            get {
                return this.EMAIL_EMPLEADOField;
            }
            set {
                if ((object.ReferenceEquals(this.EMAIL_EMPLEADOField, value) != true)) {
                    this.EMAIL_EMPLEADOField = value;
                    this.RaisePropertyChanged("EMAIL_EMPLEADO");
                }
            }
        }
        
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged {
            [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            add {
                this.PropertyChangedEvent = ((System.ComponentModel.PropertyChangedEventHandler)(System.Delegate.Combine(this.PropertyChangedEvent, value)));
            }
            [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            remove {
                this.PropertyChangedEvent = ((System.ComponentModel.PropertyChangedEventHandler)(System.Delegate.Remove(this.PropertyChangedEvent, value)));
            }
        }
        
        protected void RaisePropertyChanged(string propertyName) {
            System.ComponentModel.PropertyChangedEventHandler propertyChanged = this.PropertyChangedEvent;
            if ((propertyChanged != null)) {
                propertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "3.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="EstadoOperacion", Namespace="http://schemas.fenrilor.com/2008/07/InfEmpleados")]
    [System.SerializableAttribute()]
    public partial class EstadoOperacion : object, System.Runtime.Serialization.IExtensibleDataObject, System.ComponentModel.INotifyPropertyChanged {
        
        [System.NonSerializedAttribute()]
        private System.Runtime.Serialization.ExtensionDataObject extensionDataField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string ESTADOField;
        
        private System.ComponentModel.PropertyChangedEventHandler PropertyChangedEvent;
        
        [global::System.ComponentModel.BrowsableAttribute(false)]
        public System.Runtime.Serialization.ExtensionDataObject ExtensionData {
            get {
                return this.extensionDataField;
            }
            set {
                this.extensionDataField = value;
            }
        }
        
        [global::System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false)]
        public string ESTADO {
            get {
                return this.ESTADOField;
            }
            set {
                if ((object.ReferenceEquals(this.ESTADOField, value) != true)) {
                    this.ESTADOField = value;
                    this.RaisePropertyChanged("ESTADO");
                }
            }
        }
        
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged {
            [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            add {
                this.PropertyChangedEvent = ((System.ComponentModel.PropertyChangedEventHandler)(System.Delegate.Combine(this.PropertyChangedEvent, value)));
            }
            [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            remove {
                this.PropertyChangedEvent = ((System.ComponentModel.PropertyChangedEventHandler)(System.Delegate.Remove(this.PropertyChangedEvent, value)));
            }
        }
        
        protected void RaisePropertyChanged(string propertyName) {
            System.ComponentModel.PropertyChangedEventHandler propertyChanged = this.PropertyChangedEvent;
            if ((propertyChanged != null)) {
                propertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
