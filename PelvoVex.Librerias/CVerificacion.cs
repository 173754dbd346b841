/*
 * Derives numeric check strings by raising numbers to fractional powers and keeping six digits of
 * their printed form. The three-argument overload combines a document-type code, a document number
 * and an optional amount into a six-character string. The one-argument overload multiplies six
 * digits taken from a power of the number by two of its own digits. Both parse with the current
 * culture and rely on how double.ToString prints the intermediate values.
 */
using System;

namespace PelvoVex.Librerias
{
	public class CVerificacion
	{		
		public CVerificacion()
		{		
		}

        public string DigitoVerificacion(string strTipoDocumento, string strDocumento, string strValorOP)
        {            
            // Types other than "1", "2" or "5" are mapped from the text codes FCT, OS and FVE, and
            // anything else becomes "9". A null type reaches Trim and throws.
            if (strTipoDocumento != "1" && strTipoDocumento != "2" && strTipoDocumento != "5")
            {
                if (strTipoDocumento.Trim() == "FCT")                
                    strTipoDocumento = "1";                
                else if (strTipoDocumento.Trim() == "OS")                
                    strTipoDocumento = "2";
                else if (strTipoDocumento.Trim() == "FVE")
                    strTipoDocumento = "5";                
                else                
                    strTipoDocumento = "9";
            }
            strDocumento = strDocumento.Trim();
            strValorOP = strValorOP.Trim();


            string strVal;
            double I;            
            string strVal2="";

            // The type digit is prefixed to the document, so type "1" with document "2345" parses
            // as 12345 before the division by 7.
            strVal = strTipoDocumento + strDocumento;
            I = Double.Parse(strVal) / 7;
            string strTemp = Math.Pow(I, 0.7).ToString();            

            // Separators and exponent markers are stripped so only digits remain. For example,
            // "1.2345678E+15" becomes "1234567815".
            strTemp = strTemp.Replace(",", "");
            strTemp = strTemp.Replace(".", "");
            strTemp = strTemp.Replace("E", "");
            strTemp = strTemp.Replace("+", "");
            strTemp = strTemp.Replace("-", "");
            if (strTemp.Length < 6)
            {
                strTemp = strTemp.PadRight(6, '0');
            }            
            // Short results are first padded on the right, then the last six characters are kept,
            // so "1234567815" gives "567815".
            strTemp = strTemp.Substring(strTemp.Length - 6, 6);

            // A zero or negative amount leaves strVal2 empty, so only the six document digits feed
            // the final step.
            if (Double.Parse(strValorOP) > 0)
            {
                strVal = strValorOP;
                I = Double.Parse(strVal) / 7;
                strVal2 = Math.Pow(I, 0.7).ToString();

                strVal2 = strVal2.Replace(",", "");
                strVal2 = strVal2.Replace(".", "");
                strVal2 = strVal2.Replace("E", "");
                strVal2 = strVal2.Replace("+", "");
                strVal2 = strVal2.Replace("-", "");

                if (strVal2.Length < 6)
                {
                    strVal2 = strVal2.PadRight(6, '0');
                }
                strVal2 = strVal2.Substring(strVal2.Length - 6, 6);
            }

            // The 6- or 12-digit concatenation goes through the same power step, but here short
            // results are padded on the left.
            string bb = Math.Pow(Double.Parse(strTemp + strVal2), 0.7).ToString();
            bb = bb.Replace(",", "");
            bb = bb.Replace(".", "");
            bb = bb.Replace("E", "");
            bb = bb.Replace("+", "");
            bb = bb.Replace("-", "");
            if (bb.Length < 6)
            {
                bb = bb.PadLeft(6, '0');
            }
            bb = bb.Substring(bb.Length - 6, 6);

            // An all-zero result is replaced by a fixed constant, so "000000" is never returned.
            if (Int64.Parse(bb) == 0)
                bb = "367529";
            
            return bb;
        }

        public string DigitoVerificacion(string strNumero)
        {
            // The input is padded to eight characters and characters 6–7 become the multiplier, so
            // "123" becomes "00000123" with multiplier 23. For inputs longer than eight
            // characters, these are not the last two digits.
            string strNum = strNumero.PadLeft(8, '0');
            strNumero = strNum.Substring(6, 2);
            long num1, num2;

            try
            {
                num1 = Int64.Parse(strNumero);
                num2 = Int64.Parse(strNum);
            }
            catch
            {
                // Non-numeric input returns this message as the result instead of throwing, so
                // callers must tell it apart from a number string.
                return "El número no es valido";
            }
            
            // A zero multiplier is replaced so that it cannot zero the product.
            if (num1 == 0)
                num1 = 524;            

            string numTemp = Math.Pow(Int64.Parse(strNum), 2.5).ToString();

            numTemp = numTemp.Replace(",", "");
            numTemp = numTemp.Replace(".", "");
            numTemp = numTemp.Replace("E", "");
            numTemp = numTemp.Replace("+", "");
            numTemp = numTemp.Replace("-", "");
            // After left-padding to ten characters, positions 4–9 are kept. In longer strings
            // these are middle digits, not the last ones.
            numTemp = numTemp.PadLeft(10, '0');
            numTemp = numTemp.Substring(4, 6);

            if(Int64.Parse(numTemp)==0)
                numTemp = "987654";

            return (Int64.Parse(numTemp) * num1).ToString();
        }
	}
}
