/*
 * Checks that DolarObservado and EuroObservado read data.dolar.value and data.euro.value from the
 * indicator JSON. It also checks that a status of error makes each method throw an Exception with
 * its own message. Each test writes the JSON it expects to be served, so two tests must not run at
 * the same time.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using Xunit;

namespace Util.Tests
{
    // El stand-in de la API de indicadores entrega el archivo UTIL_INDICADORES que escriben estas pruebas.
    public class PruebasIndicadores
    {
        /// <summary>
        /// Overwrites the file named by the UTIL_INDICADORES environment variable. If the variable
        /// is unset, the path is null and the write throws.
        /// </summary>
        private static void Servir(string json)
        {
            File.WriteAllText(Environment.GetEnvironmentVariable("UTIL_INDICADORES"), json);
        }

        [Fact]
        public async Task DolarYEuro_LeenElValorDeLaApi()
        {
            Servir("{\"status\":\"success\",\"data\":{\"dolar\":{\"value\":943.21},\"euro\":{\"value\":1021.5}}}");

            Assert.Equal(943.21m, await Utilidades.DolarObservado());
            Assert.Equal(1021.5m, await Utilidades.EuroObservado());
        }

        [Fact]
        public async Task EstadoDeError_DaLaExcepcionDelMetodo()
        {
            Servir("{\"status\":\"error\",\"data\":{}}");

            Exception dolar = await Assert.ThrowsAsync<Exception>(() => Utilidades.DolarObservado());
            Exception euro = await Assert.ThrowsAsync<Exception>(() => Utilidades.EuroObservado());

            // Each message first names the currency that failed, then repeats the API's error
            // status.
            Assert.Equal("Error al obtener el dólar desde Boostr.cl. La API de Boostr.cl retornó un estado de error.", dolar.Message);
            Assert.Equal("Error al obtener el euro desde Boostr.cl. La API de Boostr.cl retornó un estado de error.", euro.Message);
        }
    }
}
