namespace Util
{
    // Formatos de código de barra que genera Utilidades.GetCodigoBarra.
    public enum TipoCodigoBarra
    {
        CODE128,
        EAN13,
        EAN8,
        UPCA,
        UPCE
    }
}
