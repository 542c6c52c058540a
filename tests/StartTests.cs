using Xunit;

namespace Flutter.Tests
{
    public class StartTests
    {
        [Fact]
        public void PlayStarts()
        {
            Assert.Equal(0, Flutter.Play.Program.Main(new string[0]));
        }
    }
}
