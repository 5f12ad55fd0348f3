/*
 * Stand-in de GenericParsing.GenericParser (paquete que NuGet no sirve). Solo tiene los miembros
 * que llama Utilidades.ImportarCSVaDataTable y entrega el trabajo de leer el CSV a CsvHelper.
 * GetColumnName cuenta las columnas desde 1, como su llamador; el indexador cuenta desde 0.
 */
using System;
using System.Globalization;
using System.IO;
using CsvHelper;
using CsvHelper.Configuration;

namespace GenericParsing
{
    public class GenericParser : IDisposable
    {
        private string ruta;
        private StreamReader lector;
        private CsvParser parser;
        private string[] encabezados;
        private string[] fila;

        public char ColumnDelimiter { get; set; } = ',';
        public bool FirstRowHasHeader { get; set; }
        public int SkipStartingDataRows { get; set; }
        public int MaxBufferSize { get; set; } = 4096;
        public char TextQualifier { get; set; } = '"';
        public int LargestColumnCount { get; private set; }

        public void SetDataSource(string ruta)
        {
            this.ruta = ruta;
        }

        public bool Read()
        {
            if (parser == null)
            {
                var configuracion = new CsvConfiguration(CultureInfo.InvariantCulture)
                {
                    Delimiter = ColumnDelimiter.ToString(),
                    HasHeaderRecord = FirstRowHasHeader,
                    BufferSize = MaxBufferSize,
                    Quote = TextQualifier
                };
                lector = new StreamReader(ruta);
                parser = new CsvParser(lector, configuracion);
                if (FirstRowHasHeader && parser.Read())
                    encabezados = LeerFila();
                for (int i = 0; i < SkipStartingDataRows && parser.Read(); i++) { }
            }
            if (!parser.Read())
                return false;
            fila = LeerFila();
            return true;
        }

        private string[] LeerFila()
        {
            string[] campos = parser.Record;
            LargestColumnCount = Math.Max(LargestColumnCount, campos.Length);
            return campos;
        }

        public string GetColumnName(int columna)
        {
            if (encabezados == null || columna < 1 || columna > encabezados.Length)
                return null;
            return encabezados[columna - 1];
        }

        public string this[int columna]
        {
            get { return columna < fila.Length ? fila[columna] : null; }
        }

        public void Dispose()
        {
            parser?.Dispose();
            lector?.Dispose();
        }
    }
}
