/*
 * Imports process emissions from an in-memory CSV through PublicProcessEmissionService and checks
 * each parsed value by column name.
 */
using System.IO;
using System.Text;
using Eltatra.Models.ErrorHandling;
using Eltatra.Service;
using Xunit;

namespace Eltatra.Tests
{
    public class CsvImportTests
    {
        [Fact]
        public void EmissionsAreReadByHeaderNameWithQuotedFields()
        {
            // Row P1 quotes its quantity and ends in a quoted comment holding a comma, doubled
            // quotes and a bare \n break. A blank line follows, and row P2 leaves every numeric
            // field empty.
            var csv = "ProcessId,EmissionUnitId,PollutantCode,CalculationMethod,EmissionFactor,EmissionFactorUnit,EmissionQty,Comments\r\n" +
                      "P1,EU-1,CO,2,1.5,LB,\"12.5\",\"dust, \"\"fine\"\"\nsecond line\"\r\n" +
                      "\r\n" +
                      "P2,EU-2,NOX,,,,,\r\n";
            var errors = new CsvParserError("ProcessEmissions");
            long lines;
            var emissions = new PublicProcessEmissionService().ImportProcessEmissionsFromCsv(
                new MemoryStream(Encoding.UTF8.GetBytes(csv)), errors, out lines);

            Assert.False(errors.HasErrors);
            Assert.Equal(2, emissions.Count);
            // lines is 2, one per record, although the text spans five physical lines with the
            // header.
            Assert.Equal(2, lines);
            Assert.Equal("P1", emissions[0].UnitProcessIdentifier);
            Assert.Equal("EU-1", emissions[0].EmissionUnitIdentifier);
            Assert.Equal("CO", emissions[0].PollutantCode);
            Assert.Equal(1.5m, emissions[0].Factor);
            Assert.Equal(12.5m, emissions[0].TotalEmissions);
            Assert.Equal("dust, \"fine\"\nsecond line", emissions[0].Comment);
            Assert.Equal("NOX", emissions[1].PollutantCode);
            // An empty EmissionQty gives null rather than zero.
            Assert.Null(emissions[1].TotalEmissions);
        }
    }
}
