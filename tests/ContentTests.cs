/*
 * Drives the app through its screens with simulated touches, location fixes and waits, then checks
 * the visible UI, the files written, the log and the unlocking and location services. A test calls
 * Log() once before an action so that the next call returns only what that action wrote. Wait
 * covers screen changes that take time, and Frames(n) covers work that lands on a later frame.
 * Unlocks and met criteria survive Launch, so the unlocking tests relaunch on purpose to check
 * what persists. These tests share fixed frame, store and content names with the app.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using SelriLia;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Criteria = SelriLia.UnlockingManager.Criteria;

// Photo sharing, offers, web pages, location, unlocking, native sharing.
public class ContentTests : AppTest
{
    // A picture taken on the first character page leads here; the instructions are dismissed.
    void ToScreenshotShare()
    {
        ToMainMenu();
        Go("CharactersButton");
        Press("CharacterButton0");
        // The move to the share screen takes time, so Current() is only checked after this wait.
        Wait(2.2f);
        Assert.Equal("ScreenshotShare", Current());
        // Assert.Single also proves that the frame instructions are the only dialog open.
        Assert.StartsWith("Swipe left or right", Assert.Single(Dialogs()));
        // Dismissing the instructions is what sets the FrameInstructionsSeen preference that the
        // first test checks.
        Answer();
    }

    /// <summary>
    /// Drags horizontally from the centre of a 1080 by 1920 screen through Began, Moved and Ended
    /// phases in that order; a negative dx swipes left.
    /// </summary>
    static void Swipe(float dx) => Touch(new Vector2(540, 960), new Vector2(dx, 0), TouchPhase.Began, TouchPhase.Moved, TouchPhase.Ended);

    /// <summary>
    /// Edge frames draw with the four Edge images and disable the panel, so null here means an edge
    /// frame or no frame is showing.
    /// </summary>
    static string Frame() { var panel = Get<Image>("FramePanel"); return panel.enabled ? panel.sprite.name : null; }

    [Fact]
    public void SwipesChangeFramesAndLockedFramesOfferTheProducts()
    {
        ToScreenshotShare();
        // The captured photo fills the full 1080 width.
        Assert.Equal(1080, Get<RawImage>("Photo").texture.width);
        Assert.True(Prefs.GetBoolValue("FrameInstructionsSeen"));
        Assert.Equal("FreeFrame", Frame());
        Swipe(-300); // too short
        Assert.Equal("FreeFrame", Frame());
        // A 500 drag is long enough to change frames, and the next frame is locked, so the offer
        // dialog opens at once.
        Swipe(-500);
        Assert.Equal("LockedFrame", Frame());
        Assert.StartsWith("PHOTO FRAMES ARE LOCKED", Assert.Single(Dialogs()));
        // Cancelling moves back to FreeFrame, the frame the swipe started from.
        Answer(2); // CANCEL
        Assert.Equal("FreeFrame", Frame());
        Swipe(500); // back from the first wraps to the last
        // DateFrame is unlocked because its date has passed, so no dialog follows.
        Assert.Equal("DateFrame", Frame());
        Assert.Empty(Dialogs());

        Input.location.SetLocation(51.5074f, -0.1278f); // in a store: its edge frame unlocks
        // Swiping right from DateFrame reaches the store edge frame, which unlocked when the last
        // fix fell inside a store.
        Swipe(500);
        Assert.Null(Frame());
        var top = Get<Image>("EdgeTop");
        Assert.Equal("StoreEdgeTop", top.sprite.name);
        // The edge strips are sized to the screen: 270 tall at top and bottom and 480 wide at the
        // sides, checked to two decimals.
        Assert.Equal(270f, top.rectTransform.rect.height, 2);
        Assert.Equal(270f, Get<Image>("EdgeBottom").rectTransform.rect.height, 2);
        Assert.Equal(480f, Get<Image>("EdgeLeft").rectTransform.rect.width, 2);
        // Leaving the edge frame hides the edge images again before the locked frame shows.
        Swipe(500);
        Assert.False(top.enabled);
        Assert.Equal("LockedFrame", Frame());
        // The PRODUCTS answer leaves the share screen for the offers page, which is reached after
        // the transition wait.
        Answer(1); // PRODUCTS
        Wait(1.1f);
        Assert.Equal("SpecialOffers", Current());
    }

    [Fact]
    public void ShareRendersSendsAndLogsAndLeavingFirstAsks()
    {
        ToScreenshotShare();
        // The first exit from an unsaved photo asks for confirmation, and the second answer stays
        // on the share screen.
        Press("ExitButton");
        Assert.Equal("Are you sure you want to leave without saving?", Assert.Single(Dialogs()));
        Assert.Equal("LEAVE", Text("Button1"));
        Answer(2);
        Wait(1.1f);
        Assert.Equal("ScreenshotShare", Current());

        // Deleting the old capture ensures that the file read below was written by this share.
        File.Delete(DataFile("screenshot.png"));
        Log();
        // The toolbar is hidden as soon as Share is pressed and comes back one frame later, when
        // the capture is done.
        Press("ShareButton");
        Assert.Null(Find("Toolbar"));
        Frames(1);
        Assert.NotNull(Find("Toolbar"));
        var png = new Texture2D(1, 1);
        Assert.True(png.LoadImage(File.ReadAllBytes(DataFile("screenshot.png"))));
        // The saved PNG is screen height, 1920.
        Assert.Equal(1920, png.height);
        var log = Log();
        Assert.Contains("action: android.intent.action.SEND", log);
        Assert.Contains("type: image/png", log);
        Assert.Contains("extra android.intent.extra.STREAM: file://" + DataFile("screenshot.png"), log);
        Assert.Contains("extra android.intent.extra.SUBJECT: Marvel Black Panther", log);
        // The trailing number matches the frame's position in the cycle: the free frame at 0 is
        // logged as Unframed, and DateFrame, reached by wrapping right, is logged as Framed/3.
        Assert.Contains("GA event: Sharing/SharedImage/Unframed/0", log);
        Swipe(500);
        Get<NativeShare>("App").screenshotTexture = new Texture2D(2, 2); // an unframed capture still held
        // A stale 2x2 texture is in place for this share, so the 1920 height read below tells
        // which image was written.
        Press("ShareButton");
        Frames(1);
        Assert.Contains("GA event: Sharing/SharedImage/Framed/3", Log());
        Assert.True(png.LoadImage(File.ReadAllBytes(DataFile("screenshot.png"))));
        Assert.Equal(1920, png.height); // the framed render is what is shared

        // After a share the exit no longer asks and returns to the character list.
        Press("ExitButton");
        Assert.Empty(Dialogs());
        Wait(1.1f);
        Assert.Equal("Characters", Current());
    }

    [Fact]
    public void OffersPageUnlocksOfferFramesAndItsTilesScaleWithTheScrollbar()
    {
        ToMainMenu();
        // Service looks up the named service component that the app holds.
        var unlocking = Service<UnlockingManager>("UnlockingManager");
        Assert.False(unlocking.IsContentUnlocked("frame_offer"));
        Go("SpecialOffersButton");
        // Opening the offers page is enough to unlock the offer frames.
        Assert.True(unlocking.IsContentUnlocked("frame_offer"));
        var web = Get<UniWebView>("WebView");
        Assert.Contains("<title>Special Offers</title>", web.PageText);
        // The page loads hidden and only shows once Store is pressed.
        Assert.False(web.Visible);
        Press("StoreButton");
        Assert.True(web.Visible);
        Press("MenuButton");
        // Opening the menu hides the web view so the menu can show over it.
        Assert.False(web.Visible);
        Press("SpecialOffersButton"); // the current screen: the menu closes, the page comes back
        Assert.True(web.Visible);

        // The tiles are created over time, so they are counted only after a second.
        Wait(1);
        var tiles = Active().Where(g => g.name == "SpecialOfferTile(Clone)").ToArray();
        Assert.Equal(11, tiles.Length);
        Assert.All(tiles, t => Assert.Equal("OfferHolder", t.transform.parent.name));
        Assert.Equal("Default Test", tiles[0].GetComponentInChildren<Text>().text);
        Assert.Equal(1f, Get<Scrollbar>("Scrollbar").value);
        Assert.Equal(Vector3.one, tiles[10].transform.localScale);
        // Worked number: 6/11 − 0.1 ≈ 0.4455 for the sixth tile while the scrollbar sits at 1,
        // while the last tile stays at full scale.
        Assert.Equal(6f / 11 - 0.1f, tiles[5].transform.localScale.x, 4);
        Get<Scrollbar>("Scrollbar").value = 0.05f; // dragged back: tiles ahead fold away, the first stays
        Assert.Equal(Vector3.one, tiles[0].transform.localScale);
        Assert.Equal(Vector3.zero, tiles[1].transform.localScale);
    }

    [Fact]
    public void WebPagesFollowTheirHistoryAndFiveSecretTapsFakeTheStore()
    {
        ToMainMenu();
        Go("TermsButton");
        var web = Get<UniWebView>("WebView");
        Button back = Get<Button>("BackButton"), forward = Get<Button>("ForwardButton");
        Assert.Contains("<title>Terms of Use</title>", web.PageText);
        Assert.True(web.Visible);
        // On the first page there is no history in either direction.
        Assert.False(back.interactable || forward.interactable);
        web.Load(UniWebViewHelper.StreamingAssetURLForPath("privacy.html")); // a link followed
        // The history buttons update on the frame after a page loads.
        Frames(1);
        Assert.True(back.interactable);
        Assert.False(forward.interactable);
        Press("BackButton");
        Frames(1);
        Assert.Contains("<title>Terms of Use</title>", web.PageText);
        Assert.False(back.interactable);
        Assert.True(forward.interactable);

        Go("PrivacyButton");
        Assert.Contains("<title>Privacy Policy</title>", Get<UniWebView>("WebView").PageText);
        var location = Service<LocationManager>("LocationManager");
        // Four taps on the title are not enough to fake the store.
        for (int i = 0; i < 4; i++) Press("Title");
        Assert.False(location.AreWeInStore());
        Press("Title");
        Assert.True(location.AreWeInStore());
        Press("Title"); // counting starts again
        Assert.True(location.AreWeInStore());
        // A visit to the AR world in between is followed by five more taps on the title, after
        // which AreWeInStore is false.
        Go("EnvironmentButton");
        Assert.NotNull(Find("ARCamera"));
        Go("PrivacyButton");
        for (int i = 0; i < 5; i++) Press("Title");
        Assert.False(location.AreWeInStore());
        Log();
        for (int i = 0; i < 5; i++) Press("Title"); // while the service still waits for its first fix
        // Two frames give any store entry time to be logged before the log is read.
        Frames(2);
        Assert.DoesNotContain("Entered store", Log());
    }

    [Fact]
    public void LocationTestShowsTheFixAndStoreVisitsUnlockAndLog()
    {
        ToMainMenu();
        Go("LocationTestButton");
        // Before any fix the location reads "<unknown>".
        Assert.Equal("<unknown>", Text("Location"));
        Assert.Equal(System.Environment.MachineName, Text("Device"));
        Assert.Equal("True", Text("ARKit"));
        Input.location.SetLocation(51.5f, -0.1f);
        Frames(1);
        // Coordinates are shown with six decimals and a comma between them.
        Assert.Equal("51.500000, -0.100000", Text("Location"));
        Assert.Equal("Not in store", Text("Status"));
        Log();
        // This fix falls inside a store, so the status changes, and the store frame unlocks and is
        // logged with a GA event.
        Input.location.SetLocation(51.5075f, -0.1279f);
        Frames(1);
        Assert.Equal("In store", Text("Status"));
        var log = Log();
        Assert.Contains("Entered store", log);
        Assert.Contains("GA event: Unlocks/Unlocked/frame_store/0", log);
        Input.location.SetLocation(51.5f, -0.1f);
        Frames(1);
        Assert.Contains("Left store", Log());
        // Once location is disabled by the user, AreWeInStore is false whatever the last fix was.
        Input.location.SetEnabledByUser(false);
        Assert.False(Service<LocationManager>("LocationManager").AreWeInStore());
        Go("BackButton");
        Assert.Equal("MainMenu", Current());
    }

    [Theory]
    [InlineData(10.0036f, 20f, true)] // 0.4 km from the first store
    [InlineData(10.0054f, 20f, false)] // 0.6 km
    [InlineData(-33.8688f, 151.2093f, true)] // a store given as "lat lon"
    [InlineData(0f, 0f, false)]
    public void StoresAreReadFromTheirFileAndCountWithinHalfAKilometre(float lat, float lon, bool inStore)
    {
        Launch();
        // The object starts inactive so the locations file is set before Unity runs the
        // component's Awake and OnEnable on activation.
        var go = new GameObject("Locations");
        go.SetActive(false);
        var manager = go.AddComponent<LocationManager>();
        // The file mixes a comment line, a blank line, CRLF and LF endings, and both comma and
        // space separators; both stores must still be read.
        Set(manager, "locations", new TextAsset("// stores\n\n10.0, 20.0\r\n-33.8688 151.2093\n"));
        go.SetActive(true);
        // Location updates are started before the fix is set.
        Input.location.Start();
        Input.location.SetLocation(lat, lon);
        Assert.Equal(inStore, manager.AreWeInStore());
    }

    [Fact]
    public void DefaultContentUnlocksByItsCriteriaAndStaysUnlocked()
    {
        Launch();
        // One frame lets the app finish starting before its unlocking service is read.
        Frames(1);
        var manager = Service<UnlockingManager>("UnlockingManager");
        Assert.True(manager.IsContentUnlocked("frame_free")); // no criteria
        Assert.True(manager.IsContentUnlocked("frame_date")); // its date has passed
        Assert.False(manager.IsContentUnlocked("characters"));
        var unlocked = new List<string>();
        var requested = new List<string>();
        // Both events are recorded in order so the test can compare who unlocked against who
        // asked.
        manager.ContentUnlocked += unlocked.Add;
        manager.RequestedContentUnlocked += requested.Add;
        // Only content asked for here should raise RequestedContentUnlocked when it unlocks.
        manager.RequestContentUnlock("frame_offer");
        manager.CriteriaMet("characters", Criteria.OpenOffer); // not its criterion
        manager.CriteriaMet("frame_offer", Criteria.OpenOffer); // unlocked by the name "all"
        // Neither a wrong criterion nor a name that is not the content's unlocking name unlocks
        // anything.
        Assert.Empty(unlocked);
        manager.CriteriaMet("all", Criteria.OpenOffer);
        manager.CriteriaMet("characters", Criteria.Timed); // a date unlocks whatever it needs
        // Unlock order follows the order in which the criteria were met.
        Assert.Equal(new[] { "frame_offer", "characters" }, unlocked);
        Assert.Equal(new[] { "frame_offer" }, requested);

        // After a relaunch the earlier unlocks are still there, and store content that was never
        // met stays locked.
        Launch();
        Frames(1);
        manager = Service<UnlockingManager>("UnlockingManager");
        Assert.True(manager.IsContentUnlocked("frame_offer"));
        Assert.True(manager.IsContentUnlocked("characters"));
        Assert.False(manager.IsContentUnlocked("frame_store"));
    }

    // An unlocking manager as the factory binds it, with one item by default.
    UnlockingManager Manager(Criteria required, string name = "x")
    {
        var manager = new UnlockingManager();
        // The single item is unlocked by its own name and needs exactly the given criteria.
        Set(manager, "defaultUnlockables", new[] { new UnlockableContent { Name = name, RequiredCriteria = required, UnlockingNames = new[] { name } } });
        Set(manager, "locationManager", App.GetComponent<LocationManager>());
        // PostBindInit runs only after both fields are set, in the same order the factory uses.
        manager.PostBindInit();
        return manager;
    }

    [Theory]
    [InlineData(Criteria.StorePresence | Criteria.Signage, new[] { Criteria.StorePresence }, false)]
    [InlineData(Criteria.StorePresence | Criteria.Signage, new[] { Criteria.StorePresence, Criteria.Signage }, true)]
    [InlineData(Criteria.Signage, new[] { Criteria.OpenOffer }, false)]
    [InlineData(Criteria.Signage | Criteria.OpenOffer, new[] { Criteria.Timed }, true)]
    [InlineData(Criteria.None, new Criteria[0], true)]
    public void ContentUnlocksOnceEveryRequiredCriterionIsMet(Criteria required, Criteria[] met, bool unlocked)
    {
        Launch();
        var manager = Manager(required);
        // Every required flag must be met; Timed unlocks whatever else is required, and None
        // unlocks with nothing met.
        foreach (var criteria in met) manager.CriteriaMet("x", criteria);
        Assert.Equal(unlocked, manager.IsContentUnlocked("x"));
    }

    [Fact]
    public void CriteriaMetAreKeptAcrossRestartsAndDroppedOnesCleared()
    {
        Launch();
        Frames(1);
        // Only StorePresence is met before the relaunch, so Signage is still needed afterwards.
        Manager(Criteria.StorePresence | Criteria.Signage).CriteriaMet("x", Criteria.StorePresence);
        Launch();
        Frames(1);
        var manager = Manager(Criteria.StorePresence | Criteria.Signage);
        Assert.False(manager.IsContentUnlocked("x"));
        manager.CriteriaMet("x", Criteria.Signage);
        Assert.True(manager.IsContentUnlocked("x"));

        // Item z is met for Signage under a requirement of both flags, and is then relaunched
        // needing only Signage.
        Manager(Criteria.StorePresence | Criteria.Signage, "z").CriteriaMet("z", Criteria.Signage);
        Launch();
        Frames(1);
        Assert.True(Manager(Criteria.Signage, "z").IsContentUnlocked("z")); // its remaining StorePresence is no longer asked
    }

    [Fact]
    public void DatedContentUnlocksOnlyOnceItsDayHasCome()
    {
        Launch();
        Frames(1);
        var manager = Manager(Criteria.Signage);
        var dates = new GameObject("Dates").AddComponent<DateUnlocker>();
        Set(dates, "unlockingManager", manager);
        // Replaces the records with a single date for x and reruns PostBindInit so the date is
        // checked again.
        void Record(System.DateTime day)
        {
            Set(dates, "unlockRecords", new[] { new DateUnlocker.DatedUnlockRecord { ContentToUnlock = "x", Year = day.Year, Month = day.Month, Day = day.Day } });
            dates.PostBindInit();
        }
        // Tomorrow's date leaves x locked, and today's date unlocks it.
        Record(System.DateTime.Today.AddDays(1));
        Assert.False(manager.IsContentUnlocked("x"));
        Record(System.DateTime.Today);
        Assert.True(manager.IsContentUnlocked("x"));
    }

    [Fact]
    public void NativeShareSendsIntentsAndWritesCaptures()
    {
        Launch();
        var share = Get<NativeShare>("App");
        Log();
        // Sharing text goes through a chooser intent titled "Share Text", with the text and
        // subject as extras.
        share.ShareText("hello", "greeting");
        var log = Log();
        Assert.Contains("action: android.intent.action.CHOOSER", log);
        Assert.Contains("extra android.intent.extra.TITLE: Share Text", log);
        Assert.Contains("type: text/plain", log);
        Assert.Contains("extra android.intent.extra.TEXT: hello", log);
        Assert.Contains("extra android.intent.extra.SUBJECT: greeting", log);

        share.CaptureScreenshot(false, "shot.png", Data, false, false);
        // The capture file is written on the next frame, not during the call.
        Assert.False(File.Exists(DataFile("shot.png")));
        Frames(1);
        Assert.True(File.Exists(DataFile("shot.png")));

        share.CaptureScreenshotTexture();
        // Sharing the captured texture writes it as a readable PNG and sends it as a stream extra.
        share.ShareScreenshotTextureWithText("look", "s", "tex.png", Data);
        Assert.True(new Texture2D(1, 1).LoadImage(File.ReadAllBytes(DataFile("tex.png"))));
        Assert.Contains("extra android.intent.extra.STREAM: file://" + DataFile("tex.png"), Log());
        // Video sharing always sends video.mp4 from the persistent data folder.
        share.ShareVideoWithText("v");
        log = Log();
        Assert.Contains("type: video/mp4", log);
        Assert.Contains("extra android.intent.extra.STREAM: file://" + Path.Combine(Application.persistentDataPath, "video.mp4"), log);
    }
}
