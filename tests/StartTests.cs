using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class StartTests
{
    [Fact]
    public void StartReachesTheMainMenuAndSavesTheDefaultControls()
    {
        TestHost.Start();
        SceneManager.LoadScene("LoadingScene");
        EngineHost.Run(0.5f);

        Assert.Equal("MainMenu", SceneManager.GetActiveScene().name);
        Assert.Equal("Full Release 2a", Object.FindObjectOfType<MainMenu>().versionText.text);
        Assert.Equal(1, PlayerPrefs.GetInt("AlreadyStartedOneTime"));
        Assert.Equal((int)KeyCode.Mouse0, PlayerPrefs.GetInt("attackKey"));
        Assert.Equal((int)KeyCode.Tab, PlayerPrefs.GetInt("pickupWeaponKey"));
    }
}
