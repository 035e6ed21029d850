using Xunit;
namespace Repast.Tests
{
    public class SmokeTest : GameTest
    {
        [Fact]
        public void Starts()
        {
            Assert.Contains("v. 1.0.0", Show());
            AssertNoErrors();
        }
    }
}
