/*
 * Exercises the discovery screen's All-puzzles grid against an S3 bucket and the Cloud tables: its
 * category tiles, thumbnail fetching and caching, the tap that opens a category's pictures, and a
 * special category's background and flag. The constructor points the persistent data path at a
 * fresh temp folder and seeds two categories with random ids, a localization XML, one thumbnail
 * object and two picture rows; Dispose restores the path and deletes that folder. Each test calls
 * Cloud.StartGame before OpenGrid, which spawns the grid screen, builds a hidden tile template
 * with three named children, and has ALLPuzzleContent lay out one tile per category.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Amazon;
using Amazon.DynamoDBv2.Model;
using Amazon.Runtime;
using Amazon.S3;
using Amazon.S3.Model;
using LannoLin.Controllers;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// Discovery categories against moto (stubs/services.sh start): categories, images and files are put there with the real SDK.
public class DiscoveryTests : IDisposable
{
    /// <summary>
    /// Path-style addressing with fixed test credentials in us-east-1; static, so one client serves
    /// every test instance.
    /// </summary>
    static readonly AmazonS3Client S3 = new AmazonS3Client(new BasicAWSCredentials("test", "test"), new AmazonS3Config { RegionEndpoint = RegionEndpoint.USEast1, ForcePathStyle = true });
    const string Bucket = "jigsaw-puzzle-content";
    /// <summary>
    /// Captured before the constructor overwrites the variable, so Dispose can put it back.
    /// </summary>
    readonly string dataPath = Environment.GetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH");
    /// <summary>
    /// A new GUID folder per test instance, so thumbnails cached by one test cannot satisfy another
    /// test's fetch.
    /// </summary>
    readonly string install = Path.Combine(Path.GetTempPath(), "discovery-tests", Guid.NewGuid().ToString());
    /// <summary>
    /// Random category ids keep each test's rows and bucket keys apart from those of other tests
    /// and runs.
    /// </summary>
    readonly string animals = Guid.NewGuid().ToString(), cities = Guid.NewGuid().ToString();
    ALLPuzzleContent grid;

    public DiscoveryTests()
    {
        // Set first, so any path the game builds from the persistent data location during the test
        // lands under install, the folder Dispose deletes.
        Environment.SetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH", install);
        Put(S3Key: "CategoryLocalization.xml", bytes: System.Text.Encoding.UTF8.GetBytes(
            "<CategoryLocalization><Category name=\"Animals\" fr=\"Animaux\"/><Category name=\"Cities\" fr=\"Villes\"/></CategoryLocalization>"));
        // Animals is a Normal category and Cities a Special one; the special-background test
        // relies on Cities being Special.
        Category(animals, "Animals", "Normal");
        Category(cities, "Cities", "Special");
        // Only Animals' p1 gets a thumbnail object; p2 has none, which the tap test uses to check
        // that the placeholder stays.
        Put("Discovery/" + animals + "/Thumbnail/p1.jpg", Jpeg(30));
        // Two picture rows for Animals, p1 and p2, in the images table; Category writes its own
        // row with PhotoId p1 to the category table.
        Cloud.Put("jigsaw_discovery_images", Row(animals, "p1"));
        Cloud.Put("jigsaw_discovery_images", Row(animals, "p2"));
    }

    public void Dispose()
    {
        Environment.SetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH", dataPath);
        Directory.Delete(install, true);
    }

    // A JPEG header of the given width (the stand-in's LoadImage reads only the size).
    static byte[] Jpeg(int width) => new byte[] { 0xFF, 0xD8, 0xFF, 0xC0, 0, 17, 8, 0, 10, 0, (byte)width, 0, 0, 0 };

    /// <summary>
    /// Blocks on the upload so the object exists before the caller goes on; the key under
    /// Discovery/ is the same relative path the cache is later checked at.
    /// </summary>
    static void Put(string S3Key, byte[] bytes) => S3.PutObjectAsync(new PutObjectRequest { BucketName = Bucket, Key = S3Key, InputStream = new MemoryStream(bytes) }).Wait();

    /// <summary>
    /// Builds only the two key attributes; callers add any others.
    /// </summary>
    static Dictionary<string, AttributeValue> Row(string id, string photo) => new Dictionary<string, AttributeValue>
        { { "CategoryId", new AttributeValue(id) }, { "PhotoId", new AttributeValue(photo) } };

    /// <summary>
    /// Each category row carries PhotoId p1 plus name, type and an update date.
    /// </summary>
    static void Category(string id, string name, string type)
    {
        Dictionary<string, AttributeValue> row = Row(id, "p1");
        row["CategoryName"] = new AttributeValue(name);
        row["CategoryType"] = new AttributeValue(type);
        row["CategoryUpdateDate"] = new AttributeValue("2030-01-01 00:00:00");
        Cloud.Put("jigsaw_discovery_category", row);
    }

    // The All-puzzles tab: its screen (the prefab holds the grid and a hidden tile template) opens over the
    // discovery screen and is handed the categories.
    void OpenGrid()
    {
        GameObject screen = StackManager.Instance.SpawnUIScreen("ALLPuzzleScreen", false, true);
        GameObject content = new GameObject("AllPuzzleContent", typeof(RectTransform));
        content.transform.SetParent(screen.transform, false);
        grid = content.AddComponent<ALLPuzzleContent>();
        // The template carries the visibility watcher and ImageDetails that each tile copy gets,
        // plus a MeshRenderer, since OnBecameVisible is a message Unity sends to renderer-bearing
        // objects.
        GameObject tile = new GameObject("Template", typeof(RectTransform), typeof(MeshRenderer), typeof(AllPuzzleCheckobjVisible), typeof(ImageDetails));
        // Hidden, so only the copies made from it show.
        tile.SetActive(false);
        tile.transform.SetParent(content.transform, false);
        foreach (string part in new[] { "txt-image-name", "img_photo", "Img-bg" })
        {
            // Names starting with txt get a Text and the others an Image; img_photo starts
            // inactive, so a loaded thumbnail must switch it on, while Img-bg, the placeholder,
            // starts active.
            GameObject child = new GameObject(part, typeof(RectTransform), part.StartsWith("txt") ? typeof(Text) : typeof(Image));
            child.transform.SetParent(tile.transform, false);
            child.SetActive(part != "img_photo");
        }
        grid.Template = tile.transform;
        grid.SetAllPuzzleData();
        // One frame lets the grid's layout work run before tests look tiles up.
        Engine.Frame();
    }

    /// <summary>
    /// Tiles are named by category id, so Find by id returns that category's tile.
    /// </summary>
    Transform Tile(string id) => grid.PhotoContent.Find(id);

    // The renderer's message as the tile scrolls into view.
    static void ComesIntoView(Transform tile) =>
        typeof(AllPuzzleCheckobjVisible).GetMethod("OnBecameVisible", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(tile.GetComponent<AllPuzzleCheckobjVisible>(), null);

    [Fact]
    public void GridShowsOneLocalizedTilePerCategory()
    {
        // Not the first launch, with French chosen before.
        Cloud.StartGame(prefs: new Dictionary<string, object> { { "launchCount", 1 }, { "LastSelectedLanguage", (int)LocaleManager_Balloon.Locales.FR } });
        OpenGrid();
        // The expected count is read from the table itself, so rows left there by other tests or
        // runs are counted too.
        int categories = Cloud.Db.ScanAsync(new ScanRequest("jigsaw_discovery_category")).Result.Items.Count;
        Assert.Equal(categories, grid.PhotoContent.childCount);
        Assert.Equal(cities, Tile(cities).GetComponent<ImageDetails>().CategoryId);
        // The names come from the fr attributes of the localization XML put in the constructor.
        Assert.Equal("Animaux", Tile(animals).Find("txt-image-name").GetComponent<Text>().text);
        Assert.Equal("Villes", Tile(cities).Find("txt-image-name").GetComponent<Text>().text);
    }

    [Fact]
    public void TileInViewLoadsItsThumbnailFromTheBucketThenFromTheCache()
    {
        Cloud.StartGame();
        OpenGrid();
        ComesIntoView(Tile(animals));
        Engine.RunUntilIdle();
        // Width 30 is what Jpeg(30) carries, so the sprite shows that the bucket bytes were
        // loaded.
        Assert.Equal(30, Tile(animals).Find("img_photo").GetComponent<Image>().sprite.texture.width);
        Assert.False(Tile(animals).Find("Img-bg").gameObject.activeSelf);
        // After the load the visibility watcher component is gone from the tile.
        Assert.Null(Tile(animals).GetComponent<AllPuzzleCheckobjVisible>());
        byte[] kept = File.ReadAllBytes(Path.Combine(install, "Discovery", animals, "Thumbnail", "p1.jpg"));
        // The cached file is compared with the reversed header, not the uploaded bytes.
        Assert.Equal(Jpeg(30).Reverse(), kept);

        // With the object deleted, a second load with width 30 can only come from the file kept
        // under install.
        S3.DeleteObjectAsync(Bucket, "Discovery/" + animals + "/Thumbnail/p1.jpg").Wait();
        Cloud.StartGame();
        OpenGrid();
        ComesIntoView(Tile(animals));
        Engine.RunUntilIdle();
        Assert.Equal(30, Tile(animals).Find("img_photo").GetComponent<Image>().sprite.texture.width);
        Assert.True(Tile(animals).Find("img_photo").gameObject.activeSelf);
    }

    [Fact]
    public void TappingACategoryOpensNewArrivalScreenWithItsPictures()
    {
        Cloud.StartGame();
        OpenGrid();
        // Calls the grid's press handler with the tile directly, without a button click.
        grid.OnPhotoContentButtonPressed(Tile(animals));
        Engine.RunUntilIdle();
        NewArrivalScreen screen = StackManager.Instance.PeekScreen().GetComponent<NewArrivalScreen>();
        Assert.Equal("Animals", screen.txtCategoryName.text);
        Assert.Equal(animals, DiscoveryScreenManager.Instance.ClickedCategoryId);
        // Picture tiles are named by PhotoId and come in the order p1 then p2.
        Assert.Equal(new[] { "p1", "p2" }, screen.PhotoContent.Cast<Transform>().Select(t => t.name));
        // p1's thumbnail comes from the bucket and is kept; p2 has none and keeps its placeholder.
        Assert.Equal(30, screen.PhotoContent.Find("p1/img_photo").GetComponent<Image>().sprite.texture.width);
        Assert.True(File.Exists(Path.Combine(install, "Discovery", animals, "Thumbnail", "p1.jpg")));
        Assert.True(screen.PhotoContent.Find("p2/Img-bg").gameObject.activeSelf);
        Assert.False(screen.PhotoContent.Find("p2/img_photo").gameObject.activeSelf);
    }

    [Fact]
    public void WithNoConnectionTappingOpensConnectionLostOnce()
    {
        Cloud.StartGame();
        OpenGrid();
        // Set before both taps, a second apart; the second tap must not stack another
        // Connection-Lost screen.
        Application.internetReachability = NetworkReachability.NotReachable;
        grid.OnPhotoContentButtonPressed(Tile(animals));
        Engine.RunSeconds(1f);
        grid.OnPhotoContentButtonPressed(Tile(animals));
        Engine.RunUntilIdle();
        Assert.Equal("Connection-Lost", StackManager.Instance.PeekScreen().name);
        Assert.NotNull(StackManager.Instance.PeekScreen().GetComponent<ConnectionLost>());
        Assert.Single(Engine.AllObjects, o => o.name == "Connection-Lost");
        Assert.DoesNotContain(Engine.AllObjects, o => o.name == "NewArrivalScreen");
    }

    [Fact]
    public void BackArrowClosesTheGridAndShowsTheDiscoveryScreenAgain()
    {
        Cloud.StartGame();
        // The discovery screen that the grid opens over.
        GameObject under = StackManager.Instance.PeekScreen();
        OpenGrid();
        // Opening the grid sets the discovery screen's otherScreen alpha to zero; closing must
        // bring it back to one.
        Assert.Equal(0f, DiscoveryScreen.Instance.otherScreen.alpha);
        GameObject screen = StackManager.Instance.PeekScreen();
        screen.GetComponent<ALLPuzzleScreen>().OnBackArrowButtonPressed(screen.transform);
        Engine.RunUntilIdle();
        // Unity's overloaded == is true for a destroyed object, so this checks that the grid
        // screen was destroyed, not merely hidden.
        Assert.True(screen == null);
        Assert.Same(under, StackManager.Instance.PeekScreen());
        Assert.True(under.activeSelf);
        Assert.Equal(1f, DiscoveryScreen.Instance.otherScreen.alpha);
    }

    [Fact]
    public void SpecialCategoryShowsItsBackgroundAndCountryFlag()
    {
        // Background and flag go under the Cities Special prefix; the flag's key is the country
        // code.
        Put("Discovery/" + cities + "/Special/Background.jpg", Jpeg(40));
        Put("Discovery/" + cities + "/Special/FR.jpg", Jpeg(20));
        Cloud.StartGame();
        // StartGame's category load places the Special category in the country list.
        Assert.Contains(DiscoveryScreenManager.Instance.DiscoveryCountryCategoryList, c => c.CategoryId == cities);
        // The special tile as its prefab holds it: its own Image and the flag Image.
        DisSpecialBg special = new GameObject("SpecialTile", typeof(RectTransform), typeof(Image)).AddComponent<DisSpecialBg>();
        special.CategoryId = cities;
        special.CountryCode = "FR";
        // Fetches the background into the tile's own Image and the flag into CountryCodeObj.
        special.SetDataOfBg();
        Engine.RunUntilIdle();
        Assert.Equal(40, special.GetComponent<Image>().sprite.texture.width);
        Assert.Equal(20, special.CountryCodeObj.sprite.texture.width);
        // Only the flag's cache file is checked.
        Assert.True(File.Exists(Path.Combine(install, "Discovery", cities, "Special", "FR.jpg")));
    }
}
