/*
 * The rules that the jobs rest on: JsonExt's conversions, a data file that is missing or broken,
 * and the entries that a pass skips or lists as missing.
 */
using BepInEx.Configuration;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using Xunit;

namespace FroggyMod.Tests
{
    public class RuleTests
    {
        [Fact]
        public void JsonExt_InvariantNumbersTrueStringsAndHalvesToEven()
        {
            // Under de-DE the comma is the decimal separator, so reading "2.5" as 2.5 shows that
            // Num parses with the invariant culture; the finally restores the culture for later
            // tests.
            var old = CultureInfo.CurrentCulture;
            CultureInfo.CurrentCulture = new CultureInfo("de-DE");
            try
            {
                var d = new Dictionary<string, object> { { "n", "2.5" }, { "yes", "YES" }, { "one", "1" }, { "a", 2.5 }, { "b", 3.5 } };
                Assert.Equal(2.5f, d.Num("n"));
                // Only a true string counts: "YES" is read as true regardless of case, while "1"
                // is false.
                Assert.True(d.Bool("yes"));
                Assert.False(d.Bool("one"));
                // Both doubles are halfway cases that round to even: 2.5 gives 2 and 3.5 gives 4.
                Assert.Equal(2, d.Int("a"));
                Assert.Equal(4, d.Int("b"));
            }
            finally { CultureInfo.CurrentCulture = old; }
        }

        [Theory]
        [InlineData(null)]
        [InlineData("{ \"weapons\": { \"SwordIron\": ")]
        public void DataFile_MissingOrBroken_LeavesDomainsEmpty(string json)
        {
            // With null the temp folder holds no data file; the other case is JSON cut off
            // mid-object.
            string location = World.Location(json);
            var cfg = new FroggyConfig(new ConfigFile(), location);
            string path = Path.Combine(Path.GetDirectoryName(location), FroggyConfig.DataFileName);
            Assert.Contains("[FroggyMod] data file " + path + " not read, no data applied", World.Capture(cfg.LoadShippedData));
            Assert.Empty(cfg.GetDomain("weapons"));
        }

        [Fact]
        public void Entries_NonObjectSkipped_UnknownPrefabListedMissing()
        {
            // SwordIron's value is a number, not an object, so it is skipped, and no prefab named
            // Nope is registered, so it is listed as missing.
            var w = new World("{ \"weapons\": { \"SwordIron\": 5, \"Nope\": { \"damages\": { \"slash\": 1 } } } }");
            var sword = w.Item("SwordIron");
            sword.m_damages.m_slash = 3;
            Assert.Contains("[FroggyMod] weapons: 0 applied, 1 missing (Nope);", w.Wake());
            // The sword keeps the 3 set before Wake, so the skipped entry changed nothing.
            Assert.Equal(3, sword.m_damages.m_slash);
        }
    }
}
