/*
 * Checks a digit string against its trailing check character with a modulo-11 weighted sum. After
 * separators are stripped, the body digits are multiplied right to left by weights cycling from 2
 * to 7. Then 11 minus the remainder must equal the check character, where 10 is written as K and
 * 11 as 0. Any exception yields false.
 */
using System;
using System.Collections.Generic;

namespace Util
{
    // Clase para validar RUT chilenos.
    public class S_Rut
    {
        // Public.
        public bool Validar(string RUT)
        {
            try
            {
                // Quitar cosas no necesarias del RUT.
                RUT = RUT.Replace(".", "");
                RUT = RUT.Replace("-", "");
                RUT = RUT.Replace(",", "");
                RUT = RUT.ToUpper();

                // Variables.
                int factor_multiplicador = 2;
                int suma = 0;
                int falta_para_multiplo_once;
                int DV = 100;
                string DV_ingresado = null;

                DV_ingresado = RUT.Substring(RUT.Length - 1, 1);
                RUT = RUT.Remove(RUT.Length - 1);

                // Calcular multiplos.
                for (int i = RUT.Length - 1; i >= 0; i--)
                {
                    // Weights run 2,3,4,5,6,7 and then restart at 2, so the seventh digit from the
                    // right is weighted 2 again.
                    if (factor_multiplicador > 7)
                        factor_multiplicador = 2;

                    suma += (int.Parse(RUT.Substring(i, 1)) * factor_multiplicador);
                    factor_multiplicador++;
                }

                // Calcular DV.
                falta_para_multiplo_once = suma % 11;
                DV = 11 - falta_para_multiplo_once;

                if (DV == 10 && DV_ingresado.Equals("K")) // K.
                    return true;
                if (DV == 11 && DV_ingresado.Equals("0")) // 0.
                    return true;
                // A letter other than K makes int.Parse throw, and the catch turns that into
                // false.
                if (DV == int.Parse(DV_ingresado)) // numero.
                    return true;

                return false;
            }
            catch
            {
                return false;
            }
        }
    }
}
