/*
 * Checks the date helpers of Utilidades: month bounds, ISO 8601 week numbers and years,
 * Monday-to-Sunday week bounds, and the span between two dates.
 */
using System;
using Xunit;

namespace Util.Tests
{
    public class PruebasFechas
    {
        [Fact]
        public void PrimerYUltimoDiaDelMes()
        {
            // The month-only overloads use the current year, so the expected dates are built from
            // it.
            int anio = DateTime.Now.Year;
            // The time of day is dropped, and because 2024 is a leap year, February ends on the
            // 29th.
            Assert.Equal(new DateTime(2024, 2, 1), Utilidades.getPrimerDiadelMes(new DateTime(2024, 2, 15, 10, 30, 0)));
            Assert.Equal(new DateTime(2024, 2, 29), Utilidades.getUltimoDiadelMes(new DateTime(2024, 2, 15, 10, 30, 0)));
            Assert.Equal(new DateTime(anio, 3, 1), Utilidades.getPrimerDiadelMes(3));
            Assert.Equal(new DateTime(anio, 12, 31), Utilidades.getUltimoDiadelMes(12));
        }

        [Fact]
        public void SemanaIso8601_EnElCambioDeAnio()
        {
            // 1 January 2021 is a Friday, so the days up to Sunday the 3rd belong to week 53 of
            // 2020. Monday 30 December 2024 is in the week that holds Thursday 2 January 2025,
            // which is week 1 of 2025.
            DateTime domingo = new DateTime(2021, 1, 3);
            Assert.Equal(53, Utilidades.getNumeroSemanaIso8601(domingo));
            Assert.Equal(2020, Utilidades.getAnioIso8601(domingo));
            Assert.Equal(1, Utilidades.getNumeroSemanaIso8601(new DateTime(2024, 12, 30)));
            Assert.Equal(2025, Utilidades.getAnioIso8601(new DateTime(2024, 12, 30)));
        }

        [Fact]
        public void PrimerYUltimoDiaDeLaSemana()
        {
            // Weeks run Monday to Sunday even across a year change, so week 1 of 2025 starts on
            // Monday 30 December 2024.
            Assert.Equal(new DateTime(2020, 12, 28), Utilidades.getPrimerDiaSemana(new DateTime(2021, 1, 3)));
            Assert.Equal(new DateTime(2021, 1, 3), Utilidades.getUltimoDiaSemana(new DateTime(2020, 12, 30)));
            Assert.Equal(new DateTime(2024, 12, 30), Utilidades.getPrimerDiaSemana(2025, 1));
            Assert.Equal(new DateTime(2025, 1, 5), Utilidades.getUltimoDiaSemana(2025, 1));
        }

        [Fact]
        public void DiferenciaFechas()
        {
            // The result is the second date minus the first: one day and twelve hours, which is 36
            // hours.
            Assert.Equal(TimeSpan.FromHours(36), Utilidades.diferenciaFechas(new DateTime(2024, 1, 1), new DateTime(2024, 1, 2, 12, 0, 0)));
        }
    }
}
