using System.Threading;
using com.Ralrivia.BusyIcon;
using UnityEngine;
using Xunit;

/// <summary>
/// BusyIcon is a singleton set up at the screen width of its first use, so every test of it, and
/// Screen.width, stays in this class.
/// </summary>
public class BusyIconTests
{
    public BusyIconTests()
    {
        Screen.width = 1080;
    }

    [Fact]
    public void Instance_SetsUpTheSpinnerScaledToTheScreenWidth()
    {
        BusyIcon.instance.Alive();

        Assert.Equal("busy", Manager.image);
        Assert.Equal(168, Manager.width);
        Assert.Equal(168, Manager.height);
    }

    [Fact]
    public void ShowAndHide_AtOnceAndAfterADelay()
    {
        BusyIcon.instance.Show();
        Assert.True(Manager.visible);
        BusyIcon.instance.Hide();
        Assert.False(Manager.visible);

        BusyIcon.instance.Show(300);
        Assert.False(Manager.visible);
        Assert.True(SpinWait.SpinUntil(() => Manager.visible, 5000));
        BusyIcon.instance.Hide(300);
        Assert.True(Manager.visible);
        Assert.True(SpinWait.SpinUntil(() => !Manager.visible, 5000));
    }
}
