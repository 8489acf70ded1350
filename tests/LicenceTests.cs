/*
 * Checks the licence response cache file and the boot path for a refused licence, using files in
 * the fresh test folder.
 */
using System.IO;
using UnityEngine;
using Xunit;

public class LicenceTests
{
    [Fact]
    public void RefusedLicenceDeletesTheCacheOpensTheStoreAndQuitsWhenFocusReturns()
    {
        string folder = Fresh.Start();
        string cache = Path.Combine(folder, "response.dat");
        // The cached response written here leads boot to refuse the licence.
        new LVLResponseCacher(cache).WriteResponse(0, new byte[] { 1, 2 }, new byte[] { 3 });

        Scenes.Boot();
        Fresh.Frames(300);

        Assert.False(File.Exists(cache));
        Assert.NotEmpty(EngineHost.OpenedUrls);
        // Boot deletes the cache and opens the store but holds off quitting; the quit comes only
        // when focus returns.
        Assert.False(EngineHost.QuitRequested);

        EngineHost.SetFocus(true);
        Assert.True(EngineHost.QuitRequested);
    }

    [Fact]
    public void ResponseCacherRoundTripsAndDeletes()
    {
        string path = Path.Combine(Fresh.Start(), "response.dat");
        var cacher = new LVLResponseCacher(path);
        Assert.False(cacher.ReadResponse(out _, out _, out _, out _));

        // The optional fourth argument stores the retry count, which comes back as the fourth out
        // value.
        cacher.WriteResponse(256, new byte[] { 7, 8, 9 }, new byte[] { 4 }, 2);
        Assert.True(cacher.ReadResponse(out int code, out byte[] message, out byte[] signature, out int retries));
        Assert.Equal(256, code);
        Assert.Equal(new byte[] { 7, 8, 9 }, message);
        Assert.Equal(new byte[] { 4 }, signature);
        Assert.Equal(2, retries);

        cacher.DeleteResponse();
        Assert.False(File.Exists(path));
    }

    [Fact]
    public void TruncatedResponseIsNoCache()
    {
        string path = Path.Combine(Fresh.Start(), "response.dat");
        new LVLResponseCacher(path).WriteResponse(256, new byte[] { 7, 8, 9 }, new byte[] { 4 });
        byte[] bytes = File.ReadAllBytes(path);
        // Keeping only the first 9 bytes cuts the record short, and ReadResponse then reports
        // false.
        File.WriteAllBytes(path, bytes[..9]);

        Assert.False(new LVLResponseCacher(path).ReadResponse(out _, out _, out _, out _));
    }
}
