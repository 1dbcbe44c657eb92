/*
 * Loads every resource in BatchResources and parses each with TSql160Parser, quoted identifiers
 * on, failing with the resource key and the first error's message and line. The count guards
 * against the check passing when no resources are found.
 */
using System.Collections;
using System.Globalization;
using System.IO;
using Melretro.BelreTor.AnalysisEngine.Properties;
using Microsoft.SqlServer.TransactSql.ScriptDom;
using Xunit;

namespace Melretro.BelreTor.Tests
{
    public class BatchTests
    {
        [Fact]
        public void EveryBatchIsValidTransactSql()
        {
            int batches = 0;
            // The invariant culture with tryParents true reads the neutral resources; the string
            // cast below throws if any resource is not a string.
            foreach (DictionaryEntry batch in BatchResources.ResourceManager.GetResourceSet(CultureInfo.InvariantCulture, true, true))
            {
                new TSql160Parser(true).Parse(new StringReader((string)batch.Value), out var errors);
                Assert.True(errors.Count == 0, batch.Key + ": " + (errors.Count > 0 ? errors[0].Message + " at line " + errors[0].Line : ""));
                batches++;
            }
            // An empty resource set would let the loop pass without checking anything.
            Assert.True(batches > 0);
        }
    }
}
