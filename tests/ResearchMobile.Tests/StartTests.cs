using Xunit;

namespace ResearchMobile.Tests
{
    public class StartTests
    {
        [Fact]
        public void FirstStartShowsTheOnboardingPictures()
        {
            using (var phone = new TestPhone())
            {
                phone.Start();

                Assert.Contains("[image ob1.png]", phone.Screen);
                Assert.Contains("[Get Started]", phone.Screen);
            }
        }
    }
}
