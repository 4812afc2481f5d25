using System.IO;
using System.Text;
using Eltatra.Utility;
using Xunit;

namespace Eltatra.Tests
{
    public class CsvImportTests
    {
        [Fact]
        public void RowsAreReadByHeaderNameWithQuotedFields()
        {
            var csv = "EmissionUnitId,ProcessId,ThroughputQuantity,IsReported,Comments\r\n" +
                      "EU-1,P1,12.5,true,\"dust, \"\"fine\"\"\nsecond line\"\r\n" +
                      "\r\n" +
                      "EU-2,P2,,,\r\n";
            using (var parser = new EltatraCsvParser(new MemoryStream(Encoding.UTF8.GetBytes(csv))))
            {
                Assert.Equal(1, parser.LineNumber);
                Assert.True(parser.NextLine());
                Assert.Equal("EU-1", parser.GetValue<string>("EmissionUnitId"));
                Assert.Equal(12.5m, parser.GetValue<decimal?>("ThroughputQuantity"));
                Assert.True(parser.GetValue<bool?>("IsReported"));
                Assert.Equal("dust, \"fine\"\nsecond line", parser.GetValue<string>("Comments"));
                Assert.Null(parser.GetValue<string>("NoSuchColumn"));
                Assert.True(parser.NextLine());
                Assert.Equal(5, parser.LineNumber);
                Assert.Equal("P2", parser.GetValue<string>("ProcessId"));
                Assert.Null(parser.GetValue<decimal?>("ThroughputQuantity"));
                Assert.False(parser.NextLine());
            }
        }
    }
}
