using System.Runtime.Serialization;

namespace Zendanex.GUWCF.Seguridad.GU.BusinessL
{
    /// <summary>
    /// WCF contract for one system's message. EmitDefaultValue = false leaves null fields out of
    /// the serialized output.
    /// </summary>
    [DataContract(Namespace = "http://schemas.empresa.example/2008/07/InfEmpleados")]
    public class MensajesSistema
    {
        [DataMember(Name = "sistema", EmitDefaultValue = false)]
        public string sistema { get; set; }

        [DataMember(Name = "tipoMensaje", EmitDefaultValue = false)]
        public string tipoMensaje { get; set; }

        [DataMember(Name = "descripcion", EmitDefaultValue = false)]
        public string descripcion { get; set; }
        /// <summary>
        /// si este sistema arrojo error, se debe especificar en este campo
        ///     la excepcion generada
        ///     si no, simplemente no se especifica
        /// </summary>
        [DataMember(Name = "excepcionGenerada", EmitDefaultValue = false)]
        public string excepcionGenerada { get; set; }
    }
}
