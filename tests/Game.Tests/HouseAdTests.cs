/*
 * Tests the house-ad feature against a local HTTP server that serves an ad list and its images
 * from a temporary folder. Serve writes the JSON and image files and points the http_proxy
 * variable at that server, so the game's requests to the example hosts reach it. Tests then
 * restart the game with Start, advance time with Run, and read the server's running request count
 * and HouseAd's static state. The server is created once per test and kept across Serve calls, so
 * its request count keeps growing and later asserts add to earlier totals.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

public class HouseAdTests : GameTest
{
    /// <summary>
    /// Folder the server reads from, under dataPath; Serve sets it, and tests delete files from it
    /// to break single images.
    /// </summary>
    string folder;
    /// <summary>
    /// Created by the first Serve call and reused by later ones, so Requests counts across
    /// restarts; disposed mid-test to make the server unreachable, and again in Dispose.
    /// </summary>
    HouseAdServer server;

    /// <summary>The server stand-in with these games; a game marked broken has no image file.</summary>
    void Serve(int updated, params (string id, bool featured, bool broken)[] games)
    {
        folder = Path.Combine(dataPath, "server");
        Directory.CreateDirectory(Path.Combine(folder, "images"));
        var png = new Texture2D(4, 4).EncodeToPNG();
        // Every game gets both an image and a featuredImage URL and the same updated value, so a
        // later Serve with a larger updated value marks the whole list as changed.
        string json = "{\"success\": true, \"games\": [" + string.Join(",", games.Select(g =>
            "{\"buildId\": \"" + g.id + "\", \"ios\": \"https://apps.example/" + g.id + "\", \"android\": \"https://play.example/" + g.id + "\", "
            + "\"image\": \"http://mygames.example/images/" + g.id + ".png\", \"featuredImage\": \"http://mygames.example/images/" + g.id + "_f.png\", "
            + "\"featured\": " + (g.featured ? "true" : "false") + ", \"updated\": " + updated + "}")) + "]}";
        File.WriteAllText(Path.Combine(folder, "housead.json"), json);
        // A broken game gets neither image file, so both of its image requests fail.
        foreach (var g in games.Where(g => !g.broken))
        {
            File.WriteAllBytes(Path.Combine(folder, "images", g.id + ".png"), png);
            File.WriteAllBytes(Path.Combine(folder, "images", g.id + "_f.png"), png);
        }
        // Reusing the server keeps its port and its request count across Serve calls.
        server = server ?? new HouseAdServer(folder);
        // The proxy routes the game's requests to this server whatever host the URLs name.
        Environment.SetEnvironmentVariable("http_proxy", "http://127.0.0.1:" + server.Port);
    }

    static int Items()
    {
        // Counts the more-games rows that exist in the scene, not only the visible ones.
        return UnityEngine.Object.FindObjectsOfType<MoreGameUiItem>().Length;
    }

    [Fact]
    public void MoreGamesListsThePreloadedAdsAndOpensAnItemsLink()
    {
        Start();
        Run("press more-games", "wait 0.5");
        Assert.Equal(2, Items());
        Assert.Contains("[open url] https://play.example/store/apps/details?id=com.example.wordstack", Run("press more-game 2"));
        Assert.Contains("== Menu ==", Run("press more-games-back", "wait 0.5"));
    }

    [Fact]
    public void AdsAreDownloadedAfterTheDelayCachedAndReadFromDiskUnlessUpdated()
    {
        Serve(100, ("one", true, false), ("two", false, false), ("three", true, false));
        Start();
        // No request by 119 s but requests by 121 s, so the first download starts between the two.
        Run("wait 119");
        Assert.Equal(0, server.Requests);
        Run("wait 2", "press more-games", "wait 0.5");
        // One request for the JSON plus five images: one.png, one_f.png, two.png, three.png and
        // three_f.png, since only featured games have their featured image fetched.
        Assert.Equal(1 + 5, server.Requests);
        Assert.Equal(3, Items());
        string images = Path.Combine(dataPath, "Pelravel", "HouseAd", "HouseAd", "DownloadedImages");
        // The cached featured image is saved as <id>_featured.png, not under the server's _f name.
        Assert.True(File.Exists(Path.Combine(images, "three_featured.png")));

        Start();
        Run("wait 121");
        // The same updated value reuses the cached images, so the restart adds only the JSON
        // request: 6 + 1 = 7.
        Assert.Equal(6 + 1, server.Requests);
        Assert.Equal(3, HouseAd.GetTotalPerfectHouseAd());

        // Raising updated from 100 to 200 makes the next start fetch the JSON and all five images
        // again: 7 + 6 = 13.
        Serve(200, ("one", true, false), ("two", false, false), ("three", true, false));
        Start();
        Run("wait 121");
        Assert.Equal(7 + 6, server.Requests);
    }

    [Fact]
    public void ABrokenImageLeavesItsAdOutAndAServerDownKeepsThePreloadedAds()
    {
        Serve(100, ("one", true, false), ("two", true, true), ("three", true, false));
        // "three" keeps only its featured image, "two" has neither, and "one" has both.
        File.Delete(Path.Combine(folder, "images", "three.png"));
        Start();
        Run("wait 121");
        Assert.True(HouseAd.isReady);
        // Only "one" has its regular image, so it alone counts as a complete ad.
        Assert.Equal(1, HouseAd.GetTotalPerfectHouseAd());
        // "one" and "three" count as featured because their featured images loaded; "two" is left
        // out.
        Assert.Equal(2, HouseAd.allPerfectFeaturedAd.Length);
        Assert.All(HouseAd.allPerfectFeaturedAd, ad => Assert.NotNull(ad.featuredAdInfo.texture));

        server.Dispose();
        Start();
        Run("wait 121", "press more-games", "wait 0.5");
        // With the server gone the download fails, yet the list still shows the two preloaded ads.
        Assert.False(HouseAd.isReady);
        Assert.Equal(2, Items());
    }

    [Fact]
    public void TheFeaturedAdFadesInOpensItsLinkAndFadesOut()
    {
        Start();
        string screen = Run("wait 121.5");
        Assert.Contains("featured ad open", screen);
        Assert.Contains("[open url] https://play.example/store/apps/details?id=com.example.colorrush", Run("wait 0.5", "press featured-ad"));
        Assert.DoesNotContain("featured ad open", Run("wait 0.6"));

        FeaturedAdUi.Show(0, false);
        Assert.Contains("featured ad open", Run("wait 1.1"));
        Assert.DoesNotContain("featured ad open", Run("press featured-close", "wait 0.6"));
    }

    [Fact]
    public void TheBackKeyOnTheHudClosesTheFeaturedAdWithoutPausing()
    {
        Start();
        PlayAndLand();
        FeaturedAdUi.Show(0, false);
        Run("wait 1.1");
        Assert.True(FeaturedAdUi.isOpen);
        string screen = Run("back", "wait 0.6");
        Assert.False(FeaturedAdUi.isOpen);
        Assert.DoesNotContain("dialog open", screen);
    }

    [Fact]
    public void ARandomFeaturedAdIsNotTheLastOneShown()
    {
        Start();
        var ads = new[] { new HouseAdInfo { updated = 1 }, new HouseAdInfo { updated = 2 }, new HouseAdInfo { updated = 3 } };
        // The first call only seeds last.
        HouseAd.GetRandomFeaturedAd(ads, out HouseAdInfo last);
        for (int i = 0; i < 20; i++)
        {
            // Each of twenty draws from three ads must return true and differ in updated from the
            // ad drawn before it.
            Assert.True(HouseAd.GetRandomFeaturedAd(ads, out HouseAdInfo next));
            Assert.NotEqual(last.updated, next.updated);
            last = next;
        }
        // An empty list yields false.
        Assert.False(HouseAd.GetRandomFeaturedAd(new HouseAdInfo[0], out last));

        var sameUpdate = new[] { new HouseAdInfo { updated = 5 }, new HouseAdInfo { updated = 5 } };
        HouseAd.GetRandomFeaturedAd(sameUpdate, out last);
        // Two ads with the same updated value still yield true.
        Assert.True(HouseAd.GetRandomFeaturedAd(sameUpdate, out last));
    }

    public override void Dispose()
    {
        // The server exists only if Serve ran.
        server?.Dispose();
        base.Dispose();
    }
}
