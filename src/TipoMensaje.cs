namespace Util
{
    // Tipos de mensaje que muestra el formulario Mensaje.
    public enum TipoMensaje
    {
        Error,
        Informacion
    }
}
