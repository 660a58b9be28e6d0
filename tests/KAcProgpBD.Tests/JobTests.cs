namespace KAcProgpBD.Tests
{
    using Xunit;

    public class JobTests
    {
        [Fact]
        public void Placeholder() { }
    }
}
