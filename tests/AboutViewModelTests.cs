using JalmeNo.ViewModels;
using Xunit;

namespace JalmeNo.Tests
{
    public class AboutViewModelTests
    {
        [Fact]
        public void ShowsTheAssemblysTitleVersionDescriptionAndCopyright()
        {
            // The values come from the assembly's attributes, so changing those attributes breaks
            // this test.
            var about = new AboutViewModel();

            Assert.Equal("JalmeNo", about.Title);
            Assert.Equal("1.0.0.0", about.Version);
            Assert.StartsWith("Edits a bank of eight patches", about.Description);
            Assert.Contains("Copyright", about.Copyright);
        }
    }
}
