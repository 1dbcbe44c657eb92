/*
 * Runs the AnalyzeBatch command on a T-SQL script written to a temporary file, with Sales as the
 * database, and checks which statements it flags and where. The first test compares every output
 * line, in order, against expected prefixes; the second checks that a script that fails to parse
 * yields its parse error and no recommendations.
 */
using System.IO;
using Xunit;

namespace Melretro.BelreTor.Tests
{
    public class AnalyzeBatchTests
    {
        private static (int Code, string Out, string Err) AnalyzeBatch(string script)
        {
            string file = Path.GetTempFileName();
            File.WriteAllText(file, script);
            try
            {
                return StartTests.Run("AnalyzeBatch", "--file", file, "--database", "Sales");
            }
            finally
            {
                // Runs in finally, so the temporary script is removed even when StartTests.Run
                // throws.
                File.Delete(file);
            }
        }

        [Fact]
        public void EachCheckReportsOnlyItsOffendingStatements()
        {
            var run = AnalyzeBatch(
                "DELETE FROM dbo.Orders;\n" +
                "DELETE FROM dbo.Orders WHERE OrderId = 1;\n" +
                "WITH old AS (SELECT * FROM dbo.Orders) DELETE FROM old;\n" +
                "DELETE o FROM dbo.Orders o JOIN dbo.Customers c ON c.Id = o.CustomerId;\n" +
                "DELETE o FROM dbo.Archive AS o;\n" +
                "GO\n" +
                "SELECT Name FROM dbo.A\nUNION\nSELECT Name FROM dbo.B;\n" +
                "SELECT Name FROM dbo.A UNION ALL SELECT Name FROM dbo.B;\n" +
                "SELECT COALESCE(Phone, Mobile, 'none') FROM dbo.Customers;\n" +
                "SELECT COALESCE(Phone, 'none') FROM dbo.Customers;\n");

            Assert.Equal(0, run.Code);
            // RemoveEmptyEntries drops the empty piece after the final newline; splitting on '\n'
            // alone can leave a trailing '\r' on each line, which StartsWith tolerates.
            string[] lines = run.Out.Split('\n', System.StringSplitOptions.RemoveEmptyEntries);
            string[] expected =
            {
                "UnfilteredDelete at line 1, column 1 to line 1, column 23: A DELETE without a WHERE clause",
                "  table: Orders",
                "UnfilteredDelete at line 5, column 1 to line 5, column 31:",
                "  table: Archive",
                "UnionSetAbuse at line 7, column 1 to line 9, column 23: UNION removes duplicate rows",
                "  see line 8, column 1 to line 8, column 5",
                "TwoExpressionCoalesce at line 12, column 1 to line 12, column 50: COALESCE of two expressions",
                "  see line 12, column 8 to line 12, column 30",
                "4 recommendation(s); server state: NotApplicable"
            };
            // Checking the line count first means any extra finding, such as one for an unflagged
            // statement, fails the test.
            Assert.Equal(expected.Length, lines.Length);
            for (int i = 0; i < expected.Length; i++)
            {
                // A prefix check, so each expected line can stop before the rest of a longer
                // message, as the bare "column 31:" line does for the aliased delete.
                Assert.StartsWith(expected[i], lines[i]);
            }
        }

        [Fact]
        public void AScriptThatDoesNotParseGivesItsErrorsAndNoRecommendations()
        {
            var run = AnalyzeBatch("DELETE FROM dbo.Orders;\nSELECT FROM WHERE;\n");

            // A parse failure makes the command exit with 1 instead of 0.
            Assert.Equal(1, run.Code);
            Assert.Contains("Parse error 46010 at line 2, column 8: Incorrect syntax near 'FROM'.", run.Out);
            Assert.DoesNotContain("UnfilteredDelete", run.Out);
        }
    }
}
