using System.Configuration;
using System.Data.SqlClient;
using System.Reflection;

namespace Util
{
    // Conexión a la BD según la cadena de conexión "ConexionBD" del App.config del programa.
    public static class S_ConexionBD
    {
        public static SqlConnection getConexion()
        {
            return new SqlConnection(ConfigurationManager.ConnectionStrings["ConexionBD"].ConnectionString);
        }

        // Devuelve la transacción local pendiente en la conexión, o null si no hay ninguna.
        // SqlConnection no la expone, así que se lee de su conexión interna.
        public static SqlTransaction GetTransaccion(SqlConnection conexion)
        {
            BindingFlags flags = BindingFlags.NonPublic | BindingFlags.Instance;
            object conexionInterna = typeof(SqlConnection).GetProperty("InnerConnection", flags).GetValue(conexion, null);
            PropertyInfo actual = conexionInterna.GetType().GetProperty("CurrentTransaction", flags);
            object transaccionInterna = actual == null ? null : actual.GetValue(conexionInterna, null);
            if (transaccionInterna == null)
                return null;
            return (SqlTransaction)transaccionInterna.GetType().GetProperty("Parent", flags).GetValue(transaccionInterna, null);
        }
    }
}
