using Xunit;

namespace Northwoods.Go.Tests
{
    public class BaseTests
    {
        [Fact]
        public void TraceRangeErrorThrows()
        {
            Assert.ThrowsAny<Exception>(() => Trace.RangeError(5, "0 <= x <= 1", "X"));
        }
    }
}
