using System.IO;
using System.Reflection;
using GoogleMobileAds.Api;
using UnityEngine;
using Xunit;

public class LaunchTests : GameTest
{
    [Fact]
    public void LaunchOpensTheGameSceneWithEverythingSetUp()
    {
        GameScene.Launch();
        Frames(0.4f);
        Assert.Equal(0, Engine.sceneIndex);
        Frames(0.2f);
        Engine.Frame(Dt);
        Assert.Equal(1, Engine.sceneIndex);

        Assert.NotNull(GameManager.instance);
        Assert.NotNull(TutorialManager.instance);
        Assert.Equal(1, Save.rank);
        Assert.True(File.Exists(Path.Combine(Application.persistentDataPath, "playerData.es2")));
        Assert.True(Gm.currentPreset.activeInHierarchy);
        Assert.Equal(GameScene.Lanes, Gm.lanes.Count);
        Assert.Equal(1f, Gm.carSpawnInterval);
        var music = Find<MusicManager>("MusicManager").GetComponent<AudioSource>();
        Assert.Equal("MainTheme", music.clip.name);
        Assert.True(music.isPlaying);
        Assert.Equal(5.69f, Camera.main.orthographicSize, 2);
        var banner = Field<BannerView>(AdmobService.instance, "bannerView");
        Assert.True(banner.IsLoaded);
        Assert.False(banner.IsShown);
        Assert.True(RewardBasedVideoAd.Instance.IsLoaded());
        Assert.True(Field<InterstitialAd>(AdmobService.instance, "InterstitialAd").IsLoaded());
        Assert.Equal("gold1 price", IAPManager.instance.gold1Text.text);
        Assert.Equal("gold3 price", IAPManager.instance.gold3Text.text);
    }

    [Fact]
    public void AReloadedGameSceneLeavesNoHandlerOfItsOldObjectsOnTheGameEvents()
    {
        Launch();
        UnityEngine.SceneManagement.SceneManager.LoadScene(1);
        Engine.Frame(Dt);

        foreach (string name in new[] { "GameStart", "GameEnd" })
        {
            var handlers = (GameManager.GameEvent)typeof(GameManager).GetField(name, BindingFlags.Static | BindingFlags.NonPublic).GetValue(null);
            Assert.All(handlers.GetInvocationList(), h => Assert.True((Object)h.Target != null, h.Method.DeclaringType + "." + h.Method.Name));
        }
    }
}
