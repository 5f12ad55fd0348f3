/*
 * Runs SqlCommands against SQL Server and returns the rows as a list of first-column strings, a
 * DataTable or a DataSet. The search overloads all pass through one private builder that assembles
 * a command from a column choice, a search value, an optional active-flag column, extra filter
 * text, ordering, a 200-row cap, an optional prefix statement and an ANSI_NULLS switch. That
 * command is then either filled into a DataTable by GetTabla or returned unexecuted. Each reader
 * method writes an exception's message to the console and rethrows it, so callers still receive
 * the failure.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;

namespace Util {
    /// <summary>
    /// Métodos para sacar información de la BD y retornarla en diferentes formatos según convenga al lugar que consume los datos
    /// </summary>
    public static class ConsultaBD {

        /// <summary>
        /// Obtiene una lista de strings conteniendo los datos que arroje la ejecución de SqlCommand
        /// </summary>
        /// <param name="com">SqlCommand</param>
        /// <param name="nombrePrimerElemento">Texto que se quiere que sea el primer elemento de la lista. Si no se desea, simplemente pásese NULL</param>
        public static List<string> GetLista(SqlCommand com, string nombrePrimerElemento) {
            // When nombrePrimerElemento is not null it becomes element 0, ahead of every row
            // value, e.g. "Seleccione" followed by the query results.
            List<string> lista = new List<string>();

            if (nombrePrimerElemento != null)
                lista.Add(nombrePrimerElemento);
            try {
                // The connection must be closed on entry, because SqlConnection.Open throws if it
                // is already open.
                com.Connection.Open();
                SqlDataReader reader = com.ExecuteReader();

                while (reader.Read()) {
                    // Only column 0 of each row is read; a DBNull value becomes an empty string
                    // through ToString.
                    lista.Add(reader[0].ToString());
                }
            }
            catch (SqlException ex) {
                Console.WriteLine(ex.Message);
                throw;
            }
            catch (Exception ex) {
                Console.WriteLine(ex.Message);
                throw;
            }
            finally {
                // Closes the connection whether the read succeeded or threw, so it always ends
                // closed.
                com.Connection.Close();
            }

            return lista;
        }

        /// <summary>
        /// Obtiene un DataTable conteniendo los datos que arroje la ejecución de un comando tipo SqlCommand
        /// </summary>
        /// <param name="com">SqlCommand</param>
        public static DataTable GetTabla(SqlCommand com) {
            DataTable dt = new DataTable();
            try {
                using (var da = new SqlDataAdapter(com)) {
                    // Fill opens a closed connection itself and returns it to its prior state, so
                    // no explicit Open or Close is needed here.
                    da.Fill(dt);
                }
            }
            catch (SqlException ex) {
                Console.WriteLine(ex.Message);
                throw;
            }
            catch (Exception ex) {
                Console.WriteLine(ex.Message);
                throw;
            }
            return dt;
        }
        /// <summary>
        /// Obtiene un DataSet cuyas tablas serán la/s que retorne la ejecución del comando específico
        /// </summary>
        /// <param name="com">SqlCommand</param>
        public static DataSet GetDataSetTablas(SqlCommand com) {
            DataSet ds = new DataSet();
            try {
                using (var da = new SqlDataAdapter(com)) {
                    // Each result set the command returns becomes its own table, named Table,
                    // Table1 and so on in order.
                    da.Fill(ds);
                }
            }
            catch (SqlException ex) {
                Console.WriteLine(ex.Message);
                throw;
            }
            catch (Exception ex) {
                Console.WriteLine(ex.Message);
                throw;
            }
            return ds;
        }

        public static DataTable BuscarCualquierColumna(string nombreColumnaABuscar, string valorEnColumna, string nombreColumnaVigente, string filtroAdicional, string orderBy, string nombreVista, string nombreColumnaPK, bool top200, SqlConnection con) {
            // Uses ANSI_NULLS on and no prefix statement.
            return GetTabla(doBuscarCualquierColumna(nombreColumnaABuscar, valorEnColumna, nombreColumnaVigente, filtroAdicional, orderBy, nombreVista, nombreColumnaPK, top200, null, true, con));
        }
        public static DataTable BuscarCualquierColumna(string nombreColumnaABuscar, string valorEnColumna, string nombreColumnaVigente, string filtroAdicional, string orderBy, string nombreVista, string nombreColumnaPK, bool top200, bool ANSI_NULLS, SqlConnection con) {
            // Same as the previous overload, except the caller chooses whether ANSI_NULLS stays
            // on.
            return GetTabla(doBuscarCualquierColumna(nombreColumnaABuscar, valorEnColumna, nombreColumnaVigente, filtroAdicional, orderBy, nombreVista, nombreColumnaPK, top200, null, ANSI_NULLS, con));
        }
        public static DataTable BuscarCualquierColumna(string nombreColumnaABuscar, string valorEnColumna, string nombreColumnaVigente, string filtroAdicional, string orderBy, string nombreVista, string nombreColumnaPK, bool top200, string ejecutarCOMO, SqlConnection con) {
            // Adds a caller-supplied prefix statement while keeping ANSI_NULLS on.
            return GetTabla(doBuscarCualquierColumna(nombreColumnaABuscar, valorEnColumna, nombreColumnaVigente, filtroAdicional, orderBy, nombreVista, nombreColumnaPK, top200, ejecutarCOMO, true, con));
        }

        public static SqlCommand BuscarCualquierColumnaSQLCMD(string nombreColumnaABuscar, string valorEnColumna, string nombreColumnaVigente, string filtroAdicional, string orderBy, string nombreVista, string nombreColumnaPK, bool top200, string ejecutarCOMO, SqlConnection con) {
            // Returns the built command without running it, so the caller decides how to execute
            // it, e.g. with GetLista or GetDataSetTablas.
            return doBuscarCualquierColumna(nombreColumnaABuscar, valorEnColumna, nombreColumnaVigente, filtroAdicional, orderBy, nombreVista, nombreColumnaPK, top200, ejecutarCOMO, true, con);
        }

        /// <summary>
        /// Chooses one of three modes from nombreColumnaABuscar: "Cualquiera" calls a stored
        /// procedure, "Ninguna" ignores the search value, and anything else builds a LIKE filter on
        /// one column or several columns joined by '+'.
        /// </summary>
        private static SqlCommand doBuscarCualquierColumna(string nombreColumnaABuscar, string valorEnColumna, string nombreColumnaVigente, string filtroAdicional, string orderBy, string nombreVista, string nombreColumnaPK, bool top200, string ejecutarCOMO, bool ANSI_NULLS, SqlConnection con) {
            SqlCommand com = new SqlCommand();
            com.Connection = con;

            if (valorEnColumna == null)
                valorEnColumna = string.Empty;
            // Single quotes are doubled because the value is placed inside SQL string literals,
            // e.g. O'Neil becomes O''Neil.
            valorEnColumna = valorEnColumna.Replace("'", "''");

            //se describe la vigencia
            string condicionVigencia = string.Empty;
            if (nombreColumnaVigente == null)
                nombreColumnaVigente = string.Empty;
            // Brackets are stripped so that re-wrapping the name gives a single pair, e.g.
            // "[Activo]" yields " and [Activo]=1".
            nombreColumnaVigente = nombreColumnaVigente.Replace("[", "").Replace("]", "");
            if (nombreColumnaVigente != string.Empty)
                condicionVigencia = " and [" + nombreColumnaVigente + "]=1";

            //se valida el string de filtros adicionales
            if (filtroAdicional == null)
                filtroAdicional = string.Empty;

            //se validan los filtros del order by
            if(orderBy == null)
                orderBy = string.Empty;

            //si se ejecutará como usuario distinto al actual:
            string rever = string.Empty;
            if (ejecutarCOMO == null)
                ejecutarCOMO = string.Empty;
            // The text of ejecutarCOMO is prepended verbatim to the select, and a REVERT is
            // appended at the end of the batch.
            if (ejecutarCOMO != string.Empty)
                rever = " revert ";

            //si se ejecutará sin las condiciones ANSI_NULLS:
            string ANSINULLS = string.Empty;
            if (!ANSI_NULLS)
                ANSINULLS = " set ansi_nulls off; ";

            //se determina si se está buscando en todas las columnas

            if (nombreColumnaABuscar.Equals("Cualquiera")) {

                // The check is case-sensitive against lowercase "order by", so "Nombre desc"
                // becomes " order by Nombre desc".
                if (orderBy != string.Empty & !orderBy.Contains("order by"))
                    orderBy = " order by " + orderBy;

                // In this mode the vigencia, extra-filter and order values are passed to the
                // procedure as SQL fragments rather than as plain values.
                com.CommandType = CommandType.StoredProcedure;
                com.CommandText = "BuscarCualquierColumna";

                com.Parameters.Add("@buscarTermino", SqlDbType.VarChar).Value = valorEnColumna;
                com.Parameters.Add("@tabla", SqlDbType.VarChar).Value = nombreVista;
                com.Parameters.Add("@vigente", SqlDbType.VarChar).Value = condicionVigencia;
                com.Parameters.Add("@filtrosAdicionales", SqlDbType.VarChar).Value = filtroAdicional;
                com.Parameters.Add("@top200", SqlDbType.Bit).Value = top200;
                com.Parameters.Add("@orderBy", SqlDbType.VarChar).Value = orderBy;
                com.Parameters.Add("@ejecutarCOMO", SqlDbType.VarChar).Value = ejecutarCOMO;
                com.Parameters.Add("@ANSI_NULLS", SqlDbType.Bit).Value = ANSI_NULLS;
            }
            else if (nombreColumnaABuscar.Equals("Ninguna")) {

                // The search value is cleared, so only the vigencia condition, the extra filter
                // and the ordering restrict the rows.
                valorEnColumna = string.Empty;
                string ptop200 = string.Empty;
                if (top200)
                    ptop200 = " top 200 ";

                if (orderBy != string.Empty & !orderBy.Contains("order by"))
                    orderBy = " order by " + orderBy;

                // [pk]=[pk] gives the WHERE clause a base condition so that each later fragment,
                // which starts with " and", can be appended; it is true for any non-null key.
                com.CommandText = ANSINULLS + ejecutarCOMO + " select " + ptop200 + " * from " + nombreVista +
                    " where [" + nombreColumnaPK + "]=[" + nombreColumnaPK + "] " + valorEnColumna + condicionVigencia + filtroAdicional + orderBy + rever;
            }
            else {

                // A '+' separates several columns, and the value is matched as a substring in any
                // of them.
                if (nombreColumnaABuscar.Contains("+")) {
                    nombreColumnaPK = nombreColumnaPK.Replace("[", "").Replace("]", "");

                    string[] arr = nombreColumnaABuscar.Split('+');

                    string csl = " and (";
                    foreach (string c in arr)
                        csl += "[" + c.Replace("[", "").Replace("]", "") + "] like '%" + valorEnColumna + "%' or ";
                    csl += ")";
                    // Removes the trailing "or " before the closing parenthesis, e.g.
                    // "Nombre+Apellido" with "ana" gives " and ([Nombre] like '%ana%' or
                    // [Apellido] like '%ana%' )".
                    valorEnColumna = csl.Replace("or )",")");
                }
                else {
                    nombreColumnaABuscar = nombreColumnaABuscar.Replace("[", "").Replace("]", "");
                    nombreColumnaPK = nombreColumnaPK.Replace("[", "").Replace("]", "");
                    // No % is added here, so the caller supplies any wildcards; "ana" matches only
                    // the exact value.
                    valorEnColumna = " and [" + nombreColumnaABuscar + "] like '" + valorEnColumna + "'";
                }

                if (orderBy != string.Empty & !orderBy.Contains("order by"))
                    orderBy = " order by " + orderBy;

                string ptop200 = string.Empty;
                if (top200)
                    ptop200 = " top 200 ";

                com.CommandText = ANSINULLS + ejecutarCOMO + " select " + ptop200 + " * from " + nombreVista +
                    " where [" + nombreColumnaPK + "]=[" + nombreColumnaPK + "] " + valorEnColumna + condicionVigencia + filtroAdicional + orderBy + rever;
            }
            // The connection is attached but not opened; GetTabla's Fill, or the caller, handles
            // opening it.
            return com;
        }
    }
}
