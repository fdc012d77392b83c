using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class StartTests : Game
{
    [Fact]
    public void StartShowsTheMenu()
    {
        Start();
        Assert.True(Find("MainMenu").activeInHierarchy);
    }
}
