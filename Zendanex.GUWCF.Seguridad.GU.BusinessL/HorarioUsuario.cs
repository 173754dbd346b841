using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Zendanex.GUWCF.Seguridad.GU.BusinessL
{
    /// <summary>
    /// para el horario de oficina se toman estos valores como validos
    /// dia = 0          la hora de empieza es la hora acxual del sistema en el momento y la hora de terminar es la que se pone aqui
    /// dia = (1 || 2-7) las horas inicial y fnal de la semana son las hora que se dan 
    /// dia = 8          las horas son ignoradas y no se valida el horario
    /// </summary>
    [DataContract(Namespace = "http://schemas.empresa.example/2008/07/InfEmpleados")]
    public class HorarioUsuario
    {
        /// <summary>
        /// Starts with an empty list so that callers can add days without a null check.
        /// </summary>
        public HorarioUsuario()
        {
            horario = new List<DiaLaboral>();
        }

        [DataMember(Name = "horario")]
        public List<DiaLaboral> horario { set; get; }
       
    }

    [DataContract(Namespace = "http://schemas.empresa.example/2008/07/InfEmpleados")]
    public class DiaLaboral
    {
        /// <summary>
        ///uno de los dias de la semana
        ///de DateTime.DayOfWeek.Sunday hasta DateTime.DayOfWeek.Saturday se ponen los dias de 1 a 7
        ///8 para es el especial
        /// </summary>
        [DataMember(Order = 1)]
        public int dia { set; get; }
        /// <summary>
        ///en escala de 24 horas
        /// </summary>
        [DataMember(Order = 2)]
        public int horaInicio { set; get; }
        /// <summary>
        /// en escala de 24 horas
        /// </summary>
        [DataMember(Order = 3)]
        public int horaFinal { set; get; }
    }
}
