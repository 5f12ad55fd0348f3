/*
 * Integration tests for ConsultaBD, S_ConexionBD and Email token storage, run against the SQL
 * Server named by the "ConexionBD" connection string. xUnit builds a new instance for each test,
 * so the constructor recreates Clientes and Ciudades and empties getUsuariosOauth before every
 * one. The expected values in each assert come straight from these fixed rows.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using Xunit;

namespace Util.Tests
{
    // Corren contra el stand-in de SQL Server (stubs/servidores), que inicia el comando de pruebas.
    public class PruebasBaseDatos
    {
        public PruebasBaseDatos()
        {
            // Row 2 has a null city for the ANSI_NULLS cases. Row 3 is the only one not Vigente
            // and has "Ana" as its second word. Row 4 holds an apostrophe for the quoting case.
            Ejecutar("drop table if exists Clientes; drop table if exists Ciudades;" +
                "create table Clientes (Id int primary key, Nombre varchar(50), Ciudad varchar(50), Vigente bit, Alta datetime, Saldo decimal(10,2));" +
                "insert into Clientes values (1, 'Ana Pérez', 'Talca', 1, '2024-01-15 10:30:00', 1500.5);" +
                "insert into Clientes values (2, 'Luis Soto', null, 1, '2024-02-01 00:00:00', 0);" +
                "insert into Clientes values (3, 'Eva Ana', 'Curicó', 0, '2024-03-10 08:00:00', 20);" +
                "insert into Clientes values (4, 'O''Higgins', 'Rancagua', 1, '2024-04-01 00:00:00', 5);" +
                "create table Ciudades (Nombre varchar(50)); insert into Ciudades values ('Talca'); insert into Ciudades values ('Curicó');");
            // The table may not exist yet, so a SqlException is swallowed here, but only a
            // SqlException and only when ignorarError is true.
            Ejecutar("delete from getUsuariosOauth", ignorarError: true);
        }

        private static void Ejecutar(string sql, bool ignorarError = false)
        {
            using (SqlConnection con = S_ConexionBD.getConexion())
            {
                con.Open();
                try { new SqlCommand(sql, con).ExecuteNonQuery(); }
                catch (SqlException) when (ignorarError) { }
            }
        }

        private static IEnumerable<object> Columna(DataTable tabla, string nombre)
        {
            // Values stay boxed with the types they were read as, so Assert.Equal compares exact
            // types: a boxed 4 does not equal a boxed 4L.
            return tabla.Rows.Cast<DataRow>().Select(r => r[nombre]);
        }

        [Fact]
        public void GetLista_ConYSinPrimerElemento()
        {
            SqlCommand com = new SqlCommand("select Nombre from Ciudades order by Nombre", S_ConexionBD.getConexion());

            // The same unopened command serves both calls. A non-null first element is put in
            // front, null leaves it out, and the connection must end up closed.
            Assert.Equal(new[] { "(Todas)", "Curicó", "Talca" }, ConsultaBD.GetLista(com, "(Todas)"));
            Assert.Equal(new[] { "Curicó", "Talca" }, ConsultaBD.GetLista(com, null));
            Assert.Equal(ConnectionState.Closed, com.Connection.State);
        }

        [Fact]
        public void GetTabla_TipaLasColumnasSegunLaTabla()
        {
            SqlCommand com = new SqlCommand("select top 1 * from Clientes where Id = @id", S_ConexionBD.getConexion());
            com.Parameters.AddWithValue("@id", 1);

            DataTable tabla = ConsultaBD.GetTabla(com);

            // Column types follow the SQL types: bit is read as bool, and decimal(10,2) is
            // expected as double, so the stored 1500.50 compares equal to 1500.5.
            Assert.Equal(new[] { typeof(int), typeof(string), typeof(string), typeof(bool), typeof(DateTime), typeof(double) },
                tabla.Columns.Cast<DataColumn>().Select(c => c.DataType));
            Assert.Equal(new object[] { 1, "Ana Pérez", "Talca", true, new DateTime(2024, 1, 15, 10, 30, 0), 1500.5 }, tabla.Rows[0].ItemArray);
        }

        [Fact]
        public void GetDataSetTablas_DevuelveCadaResultado()
        {
            DataSet ds = ConsultaBD.GetDataSetTablas(new SqlCommand("select Nombre from Ciudades; select count(*) as Total from Clientes", S_ConexionBD.getConexion()));

            Assert.Equal(2, ds.Tables.Count);
            Assert.Equal(2, ds.Tables[0].Rows.Count);
            // Two statements give two tables, and count(*) must arrive as an int, because a boxed
            // long 4 would not equal 4.
            Assert.Equal(4, ds.Tables[1].Rows[0]["Total"]);
        }

        [Fact]
        public void GetTabla_TablaInexistente_LlegaComoSqlException()
        {
            SqlException ex = Assert.Throws<SqlException>(() => ConsultaBD.GetTabla(new SqlCommand("select * from NoExiste", S_ConexionBD.getConexion())));

            // 208 is SQL Server's invalid object name error, and GetTabla lets it through without
            // wrapping.
            Assert.Equal(208, ex.Number);
        }

        [Fact]
        public void ClaveErronea_NoConecta()
        {
            // This is the same connection string with only the password changed, and 18456 is SQL
            // Server's login failed error.
            SqlConnectionStringBuilder datos = new SqlConnectionStringBuilder(ConfigurationManager.ConnectionStrings["ConexionBD"].ConnectionString) { Password = "otra" };

            SqlException ex = Assert.Throws<SqlException>(() => new SqlConnection(datos.ConnectionString).Open());

            Assert.Equal(18456, ex.Number);
        }

        [Fact]
        public void BuscarCualquierColumna_Cualquiera_BuscaEnTodasLasColumnas()
        {
            // With this database's collation, "ana" matches inside any column: Ana Pérez and Eva
            // Ana, returned in Nombre order.
            DataTable todos = ConsultaBD.BuscarCualquierColumna("Cualquiera", "ana", null, null, "Nombre", "dbo.Clientes", "Id", true, S_ConexionBD.getConexion());
            // Using the Vigente column as a filter drops Eva Ana, row 3, and leaves only Ana
            // Pérez. This overload also takes an execute-as statement.
            DataTable vigentes = ConsultaBD.BuscarCualquierColumna("Cualquiera", "ana", "[Vigente]", " and [Id] < 9", "order by Id desc", "Clientes", "Id", false, "execute as user='usuarioapp'", S_ConexionBD.getConexion());
            // The apostrophe in the search text must not break the query, and the search finds
            // O'Higgins, row 4.
            DataTable comilla = ConsultaBD.BuscarCualquierColumna("Cualquiera", "O'H", null, null, null, "Clientes", "Id", true, false, S_ConexionBD.getConexion());

            Assert.Equal(new object[] { "Ana Pérez", "Eva Ana" }, Columna(todos, "Nombre"));
            Assert.Equal(new object[] { "Ana Pérez" }, Columna(vigentes, "Nombre"));
            Assert.Equal(new object[] { 4 }, Columna(comilla, "Id"));
        }

        [Fact]
        public void BuscarCualquierColumna_Ninguna_TraeTodoConFiltrosYOrden()
        {
            // "Ninguna" ignores the search text. The Vigente filter keeps rows 1, 2 and 4, the Id
            // > 1 condition keeps 2 and 4, and "Id desc" orders them 4, 2. An order given without
            // "order by" is accepted here, just as one written with it.
            DataTable tabla = ConsultaBD.BuscarCualquierColumna("Ninguna", "ignorado", "Vigente", " and [Id] > 1", "Id desc", "Clientes", "Id", true, S_ConexionBD.getConexion());

            Assert.Equal(new object[] { 4, 2 }, Columna(tabla, "Id"));
        }

        [Fact]
        public void BuscarCualquierColumna_UnaColumnaYVariasUnidasConMas()
        {
            // This searches one bracketed column, and only Eva Ana starts with "Eva".
            DataTable una = ConsultaBD.BuscarCualquierColumna("[Nombre]", "Eva%", null, null, null, "Clientes", "Id", false, S_ConexionBD.getConexion());
            // Columns can be joined with +, with or without brackets, and "cur" matches only
            // Curicó, the city of row 3.
            DataTable varias = ConsultaBD.BuscarCualquierColumna("Nombre+[Ciudad]", "cur", null, null, "Id", "Clientes", "Id", true, S_ConexionBD.getConexion());

            Assert.Equal(new object[] { 3 }, Columna(una, "Id"));
            Assert.Equal(new object[] { 3 }, Columna(varias, "Id"));
        }

        [Fact]
        public void BuscarCualquierColumna_SinAnsiNulls_ComparaConNull()
        {
            // The last bool sets ANSI_NULLS. When it is off, "= null" is true for row 2's null
            // city; when it is on, the comparison is never true and no row comes back. The
            // "Cualquiera" search for "Soto" must keep the setting off as well.
            DataTable sinAnsi = ConsultaBD.BuscarCualquierColumna("Ninguna", null, null, " and [Ciudad] = null", null, "Clientes", "Id", true, false, S_ConexionBD.getConexion());
            DataTable conAnsi = ConsultaBD.BuscarCualquierColumna("Ninguna", null, null, " and [Ciudad] = null", null, "Clientes", "Id", true, true, S_ConexionBD.getConexion());
            DataTable procSinAnsi = ConsultaBD.BuscarCualquierColumna("Cualquiera", "Soto", null, " and [Ciudad] = null", null, "Clientes", "Id", true, false, S_ConexionBD.getConexion());

            Assert.Equal(new object[] { 2 }, Columna(sinAnsi, "Id"));
            Assert.Empty(conAnsi.Rows);
            Assert.Equal(new object[] { 2 }, Columna(procSinAnsi, "Id"));
        }

        [Fact]
        public void BuscarCualquierColumnaSQLCMD_ArmaElComandoComoUsuario()
        {
            // The command is built but not run, and GetTabla runs it as the given user. A user
            // that does not exist fails with 15517 when the command executes.
            SqlCommand com = ConsultaBD.BuscarCualquierColumnaSQLCMD("Ciudad", "Talca", null, null, null, "Clientes", "Id", true, "execute as user='usuarioapp'", S_ConexionBD.getConexion());
            SqlCommand usuarioMalo = ConsultaBD.BuscarCualquierColumnaSQLCMD("Ciudad", "Talca", null, null, null, "Clientes", "Id", true, "execute as user='nadie'", S_ConexionBD.getConexion());

            Assert.Equal(new object[] { 1 }, Columna(ConsultaBD.GetTabla(com), "Id"));
            Assert.Equal(15517, Assert.Throws<SqlException>(() => ConsultaBD.GetTabla(usuarioMalo)).Number);
        }

        private static Email Correo(SqlConnection con, string usuario = "usuario@pruebas.cl")
        {
            return new Email(new EmailConfig { UsuarioMail = usuario, ClientID = "cliente", AccessToken = "acceso-1", RefreshToken = "refresco-1", TokenTimestampUTC = new DateTime(2024, 5, 6, 7, 8, 9) }, con);
        }

        [Fact]
        public void Tokens_SeGuardanSeLeenYSeLimpian()
        {
            Correo(S_ConexionBD.getConexion()).setTokens();
            // This is a fresh Email with only the user set, so every token value it shows comes
            // from the database.
            Email leido = new Email(new EmailConfig { UsuarioMail = "usuario@pruebas.cl" }, S_ConexionBD.getConexion());
            leido.getTokens();

            Assert.Equal("acceso-1", leido.EmailConfig.AccessToken);
            Assert.Equal("refresco-1", leido.EmailConfig.RefreshToken);
            Assert.Equal(new DateTime(2024, 5, 6, 7, 8, 9), leido.EmailConfig.TokenTimestampUTC);

            leido.ClearTokens();
            Email vacio = new Email(new EmailConfig { UsuarioMail = "usuario@pruebas.cl" }, S_ConexionBD.getConexion());
            vacio.getTokens();
            Assert.Null(vacio.EmailConfig.AccessToken);
        }

        [Fact]
        public void SetTokens_DentroDeLaTransaccionDelLlamador_SeDeshaceConSuRollback()
        {
            using (SqlConnection con = S_ConexionBD.getConexion())
            {
                con.Open();
                SqlTransaction transaccion = con.BeginTransaction();
                // GetTransaccion must find the very object that BeginTransaction returned.
                Assert.Same(transaccion, S_ConexionBD.GetTransaccion(con));

                Correo(con).setTokens();
                // setTokens writes inside the caller's open transaction: the row is visible
                // through that transaction and gone after its rollback, which also leaves no
                // pending transaction.
                Assert.Equal(1, new SqlCommand("select count(*) from DatosComunes.dbo.getUsuariosOauth", con, transaccion).ExecuteScalar());
                transaccion.Rollback();

                Assert.Null(S_ConexionBD.GetTransaccion(con));
                Assert.Equal(0, new SqlCommand("select count(*) from DatosComunes.dbo.getUsuariosOauth", con).ExecuteScalar());
            }
        }

        [Fact]
        public void SetTokens_ErrorDelProcedimiento_LlegaConSuMensaje()
        {
            // Assert.Throws needs exactly Exception, not a subclass. The procedure's error arrives
            // as the inner SqlException, and 50000 is the number of an error raised with message
            // text.
            Exception ex = Assert.Throws<Exception>(() => Correo(S_ConexionBD.getConexion(), "").setTokens());

            Assert.StartsWith("Debe indicar el nombre de usuario del correo", ex.Message);
            Assert.Equal(50000, ((SqlException)ex.InnerException).Number);
        }
    }
}
