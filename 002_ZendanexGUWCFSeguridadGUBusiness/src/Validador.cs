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
            // "N.A" and the empty string count as valid, and a null cadena throws on Length. The
            // pattern is not anchored, so a match anywhere in the text is enough.
            if (cadena != "N.A" && cadena.Length > 0)
            {
                string strReg =
                    @"\w+([-+.]\w+)*@\w+([-.]\w+)*\.\w+([-.]\w+)*";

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
                new Regex(@"http://([\w-]+\.)+[\w-]+(/[\w- ./?%&=]*)?");

            return oRegex.IsMatch(cadena);
        }

        #region metodos privados

        /// <summary>
        /// The string passes when at least one character belongs to the letter or extra set. Other
        /// characters do not cause a failure, so "a#" is accepted.
        /// </summary>
        private static bool ValidarCaracteresAlfanumericos(string cadena, bool permiteNumeros, bool aceptaNulos, string strMayusculas, string strMinusculas, string strCaracteresEspeciales)
        {
            if (!string.IsNullOrEmpty(cadena))
            {
                string strCaracteresMayusculas = (strMayusculas == null ? "QWERTYUIOPASDFGHJKLÑZXCVBNMÉÚÍÓÁ" : strMayusculas);
                string strCaracteresMinusculas = (strMinusculas == null ? "qwertyuiopasdfghjklñzxcvbnméúíóá" : strMinusculas);
                string strCaracteresEnocadenaIndeseados = (strCaracteresEspeciales == null ? " +-*/" : strCaracteresEspeciales);

                char[] arrNumerosIndeseados = "1234567890".ToCharArray();
                char[] arrSoloAlfabetoIndeseado = (strCaracteresMayusculas + strCaracteresMinusculas + strCaracteresEnocadenaIndeseados).ToCharArray();
                char[] arreglo = cadena.ToCharArray();
                bool existenumero = false;
                bool existeletra = false;
                for (int i = 0; i <= cadena.Length - 1; i++)
                {
                    for (int j = 0; j <= arrSoloAlfabetoIndeseado.Length - 1; j++)
                    {
                        if (arrSoloAlfabetoIndeseado[j] == arreglo[i])
                        {
                            existeletra = true;
                        }

                    }
                    for (int j = 0; j <= arrNumerosIndeseados.Length - 1; j++)
                    {
                        if (arrNumerosIndeseados[j] == arreglo[i])
                        {
                            existenumero = true;
                        }

                    }
                }
                // A digit makes the result depend only on aceptaNulos, so "1a" returns true when
                // aceptaNulos is true.
                if ((!permiteNumeros) && (existenumero))
                {
                    if (aceptaNulos)
                    {
                        //aceptaNulos
                        return true;
                    }
                    return false;
                }
                if (!existeletra)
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
