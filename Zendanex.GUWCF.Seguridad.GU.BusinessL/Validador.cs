using System;
using System.Text.RegularExpressions;

namespace Zendanex.GUWCF.Seguridad.GU.BusinessL
{
    public static class Validador
    {
        /// <summary>
        /// Returns true only when Convert.ToInt32 accepts the text, so values outside the Int32
        /// range fail and surrounding spaces or a sign pass; a null string gives true because
        /// Convert.ToInt32 returns zero for null.
        /// </summary>
        public static bool validaNumeros(string cadena)
        {
            try
            {
                System.Convert.ToInt32(cadena);
            }
            catch (Exception)
            {
                return false;
            }
            return true;
        }

        public static bool validarCaracteres(string cadena, Boolean aceptaNulos)
        {
            return ValidarCaracteresAlfanumericos(cadena, false, aceptaNulos,null,null,null);
        }

        /// <summary>
        /// Valida Solo letras con caracteres especiales tomados del siu y mayusculas o minusculas definidas en el mismo
        /// </summary>
        public static bool validarCaracteres(string cadena, Boolean aceptaNulos,string strCaracteresEspeciales)
        {
            return ValidarCaracteresAlfanumericos(cadena, false, aceptaNulos,null,null,strCaracteresEspeciales);
        }

        /// <summary>
        /// A null minimo or maximo skips that bound, and both bounds are inclusive. A null fecha
        /// compares false against both, so it passes.
        /// </summary>
        public static bool validarFecha(DateTime? fecha, DateTime? minimo, DateTime? maximo)
        {
            try
            {
                if (minimo != null)
                {
                    if (fecha < System.Convert.ToDateTime(minimo))
                        return false;
                }
                if (maximo != null)
                {
                    if (fecha > System.Convert.ToDateTime(maximo))
                        return false;
                }
                return true;
            }
            catch
            {
                return false;
            }
        }


        /// <summary>
        /// Valida un correo electronico
        /// </summary>
        public static bool ValidarCorreo(string cadena)
        {
            // "N.A", the empty string and null count as valid. The pattern is anchored, so the
            // whole text must be the address.
            if (cadena != "N.A" && !string.IsNullOrEmpty(cadena))
            {
                string strReg =
                    @"^\w+([-+.]\w+)*@\w+([-.]\w+)*\.\w+([-.]\w+)*$";

                Regex oRegex = new Regex(strReg);
                return oRegex.IsMatch(cadena);
            }
            return true;
        }

        /// <summary>
        /// Valida una dirección URL
        /// </summary>
        public static bool ValidarPaginaWeb(string cadena)
        {
            Regex oRegex =
                new Regex(@"^http://([\w-]+\.)+[\w-]+(/[\w- ./?%&=]*)?$");

            return oRegex.IsMatch(cadena);
        }

        #region metodos privados

        /// <summary>
        /// The string passes when at least one character belongs to the letter or extra set and
        /// every character belongs to that set or to the digits, so "a#" is refused.
        /// </summary>
        private static bool ValidarCaracteresAlfanumericos(string cadena, bool permiteNumeros, bool aceptaNulos, string strMayusculas, string strMinusculas, string strCaracteresEspeciales)
        {
            if (!string.IsNullOrEmpty(cadena))
            {
                string strCaracteresMayusculas = (strMayusculas == null ? "QWERTYUIOPASDFGHJKLÑZXCVBNMÉÚÍÓÁ" : strMayusculas);
                string strCaracteresMinusculas = (strMinusculas == null ? "qwertyuiopasdfghjklñzxcvbnméúíóá" : strMinusculas);
                string strCaracteresEspecialesPermitidos = (strCaracteresEspeciales == null ? " +-*/" : strCaracteresEspeciales);

                char[] arrNumeros = "1234567890".ToCharArray();
                char[] arrAlfabetoPermitido = (strCaracteresMayusculas + strCaracteresMinusculas + strCaracteresEspecialesPermitidos).ToCharArray();
                char[] arreglo = cadena.ToCharArray();
                bool existenumero = false;
                bool existeletra = false;
                bool existeotro = false;
                for (int i = 0; i <= cadena.Length - 1; i++)
                {
                    existeotro = existeotro || (Array.IndexOf(arrAlfabetoPermitido, arreglo[i]) < 0 && Array.IndexOf(arrNumeros, arreglo[i]) < 0);
                    for (int j = 0; j <= arrAlfabetoPermitido.Length - 1; j++)
                    {
                        if (arrAlfabetoPermitido[j] == arreglo[i])
                        {
                            existeletra = true;
                        }

                    }
                    for (int j = 0; j <= arrNumeros.Length - 1; j++)
                    {
                        if (arrNumeros[j] == arreglo[i])
                        {
                            existenumero = true;
                        }

                    }
                }
                // aceptaNulos only decides for a null or empty string, so a digit fails here.
                if ((!permiteNumeros) && (existenumero))
                {
                    return false;
                }
                if (!existeletra || existeotro)
                {
                    return false;
                }

            }
            else
            {
                if (aceptaNulos)
                {
                    //aceptaNulos
                    return true;
                }
                return false;
            }
            return true;
        }


        #endregion
    }
}
