namespace Remote.Tests
{
    using Xunit;

    /// <summary>
    /// Job 3: selecting a processor shows its values, and its notifications keep them current.
    /// </summary>
    public class SelectionTests
    {
        [Fact]
        public void SelectedProcessorsValuesShowAndFollowItsNotifications()
        {
            using (AppRun run = new AppRun(false))
            {
                run.Run("tab Zone 1");
                Assert.True(run.Shows("txtVolume", "-40.0"));
                Assert.Equal("Blu-ray", run.Text("txtInput"));
                run.Processor.Set("volume", "-20.5");
                Assert.True(run.Shows("txtVolume", "-20.5"));
            }
        }
    }
}
