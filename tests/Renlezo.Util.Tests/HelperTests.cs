/*
 * Checks ProductVersionHelper's version strings against the entry assembly's version,
 * StringHelper.ToTitleCase on ordinary, null and empty input, and AssemblyHelper.GetAssemblyTitle
 * on titled, untitled and null assemblies.
 */
using System.Reflection;
using System.Reflection.Emit;
using Xunit;

namespace Renlezo.Util.Tests
{
    public class HelperTests
    {
        [Fact]
        public void VersionStringsComeFromTheEntryAssembly()
        {
            var numbers = Assembly.GetEntryAssembly().GetName().Version;
            var shortVersion = string.Format("{0}.{1}", numbers.Major, numbers.Minor);
            var longVersion = string.Format("{0}.{1}.{2}", numbers.Major, numbers.Minor, numbers.Build);

            Assert.True(ProductVersionHelper.IsReleaseBuild);
            Assert.Equal(shortVersion, ProductVersionHelper.ShortVersion);
            Assert.Equal(longVersion, ProductVersionHelper.LongVersion);
            Assert.Equal(ProductVersionHelper.Name + " " + shortVersion, ProductVersionHelper.NameWithShortVersion);
            Assert.Equal(ProductVersionHelper.Name + " " + longVersion, ProductVersionHelper.NameWithLongVersion);
        }

        [Fact]
        public void ToTitleCaseUpperCasesOnlyTheFirstCharacter()
        {
            // Only the first character changes, so "hello wORLD" keeps the case of all its other
            // letters.
            Assert.Equal("Hello wORLD", StringHelper.ToTitleCase("hello wORLD"));
            Assert.Null(StringHelper.ToTitleCase(null));
            Assert.Equal(string.Empty, StringHelper.ToTitleCase(string.Empty));
        }

        [Fact]
        public void GetAssemblyTitleReadsOneTitleAttribute()
        {
            // An assembly built at run time carries no title attribute, so its title comes back
            // null.
            var untitled = AssemblyBuilder.DefineDynamicAssembly(new AssemblyName("Untitled"), AssemblyBuilderAccess.Run);

            Assert.Equal("Renlezo.Util.Tests", AssemblyHelper.GetAssemblyTitle(typeof(HelperTests).Assembly));
            Assert.Null(AssemblyHelper.GetAssemblyTitle(untitled));
            Assert.Null(AssemblyHelper.GetAssemblyTitle(null));
        }
    }
}
