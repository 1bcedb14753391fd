/*
 * Finds every type in the assembly that holds UserPreferences with a public static Run taking one
 * ref or out bool, and runs each one as its own theory case. Each Run's output lines go to the
 * test log, and the case passes only if Run sets the flag to true. The assembly attribute turns
 * off parallel runs across the whole test assembly.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Xunit;
using Xunit.Abstractions;

// The program's hooks (dialog shower, licence UI, preferences path) are static: tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace ElbeRel.Tests
{
    /// <summary>The first commit's own checks: every <c>*SelfTest.Run(out bool)</c> in the build passes.</summary>
    public class SelfTests
    {
        private readonly ITestOutputHelper _out;
        public SelfTests(ITestOutputHelper output) { _out = output; }

        /// <summary>
        /// Sorting by full name keeps the case list stable, and passing names instead of Type
        /// objects gives each case a plain string that xUnit can show.
        /// </summary>
        public static IEnumerable<object[]> All() =>
            typeof(ElbeRel.Core.UserPreferences).Assembly.GetTypes()
                .Where(t => t.GetMethod("Run", BindingFlags.Public | BindingFlags.Static, null,
                                        new[] { typeof(bool).MakeByRefType() }, null) != null)
                .OrderBy(t => t.FullName)
                .Select(t => new object[] { t.FullName });

        [Theory]
        [MemberData(nameof(All))]
        public void Passes(string selfTest)
        {
            var type = typeof(ElbeRel.Core.UserPreferences).Assembly.GetType(selfTest);
            // Invoke writes the out value back into args[0]; a null return from Run counts as an
            // empty list of lines.
            var args = new object[] { false };
            var lines = (IEnumerable<string>)type.GetMethod("Run", new[] { typeof(bool).MakeByRefType() }).Invoke(null, args);
            var all = lines?.ToList() ?? new List<string>();
            foreach (var l in all) _out.WriteLine(l);
            // The failure message repeats only the lines that contain FAIL, in any case; every
            // line is already in the test output.
            Assert.True((bool)args[0], selfTest + " failed:\n" + string.Join("\n", all.Where(l => l.IndexOf("FAIL", StringComparison.OrdinalIgnoreCase) >= 0)));
        }
    }
}
