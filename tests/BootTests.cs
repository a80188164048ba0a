using Xunit;

public class BootTests
{
    [Fact]
    public void OnlineServicesStartInitialisesFacebook()
    {
        Scene.Reset();
        Scene.Online();
        Assert.True(Facebook.Unity.FB.IsInitialized);
        Assert.True(Facebook.Unity.FB.AppActivated);
    }
}
