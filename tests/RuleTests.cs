using Xunit;

namespace Chronos.Tests
{
    public class RuleTests
    {
        [Fact]
        public void ToEnumMapsTheServerTaskTypes()
        {
            Assert.Equal(TaskType.Sick, "sickleave".ToEnum());
            Assert.Equal(TaskType.Holiday, "vacation".ToEnum());
            Assert.Equal(TaskType.Work, "work".ToEnum());
            Assert.Equal(TaskType.Unknown, "overtime".ToEnum());
            Assert.Equal(TaskType.Unknown, "".ToEnum());
        }
    }
}
