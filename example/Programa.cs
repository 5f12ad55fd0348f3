using System;

namespace Util.Ejemplo
{
    // Ejemplo corto: valida un RUT y una patente y da formato de moneda a un monto.
    internal static class Programa
    {
        static void Main()
        {
            Console.WriteLine("RUT 12.345.678-5 válido: " + new S_Rut().Validar("12.345.678-5"));
            Console.WriteLine("RUT 12.345.678-4 válido: " + new S_Rut().Validar("12.345.678-4"));
            Console.WriteLine("Patente BCDF12-9 válida: " + new S_Patente().Validar("BCDF12-9"));
            Console.WriteLine("Monto: $" + Utilidades.ConvertirAMoneda("1234567"));
        }
    }
}
