/*
 * xUnit tests that start the app at the main menu, open each AR screen and check the scene
 * objects, dialogs, log lines, preferences and files that result. The tests feed in tracker
 * results through static calls: a floor plane, face feature points, a recognised image and a
 * device location. They then advance frames or time before asserting, so each assertion depends on
 * where it falls in that sequence. DeviceInfo.ARKitSupported picks between the ARKit and Wikitude
 * versions of a screen.
 */
using System.IO;
using System.Linq;
using SelriLia;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.XR.iOS;
using Wikitude;
using Xunit;

// The AR screens: characters on the floor (ARKit or Wikitude), the in-store world, the face mask, signage.
public class ArTests : AppTest
{
    [Fact]
    public void FoundFloorShowsThePageCharacterAndLockedPagesShowNone()
    {
        ToMainMenu();
        Go("CharactersButton");
        Assert.Equal("Characters", Current());
        // Before any floor is reported, the AR camera has replaced the main camera, only the
        // reveal instructions are shown and no character model exists yet.
        Assert.Null(Find("Main Camera"));
        Assert.Equal("ARCamera", Camera.main.name);
        Assert.StartsWith("To reveal", Assert.Single(Dialogs()));
        Assert.Null(Find("Hero"));

        // A floor plane at height -1.4 plus one frame is enough to spawn the first page's
        // character and show the floor-found dialog.
        UnityARSessionNativeInterface.AddFloorPlane(-1.4f);
        Frames(1);
        Assert.NotNull(Find("Hero"));
        Assert.Equal("Hero", Text("CharacterName"));
        Assert.StartsWith("FLOOR FOUND!", Dialogs().Last());
        Touch(new Vector2(540, 960), Vector2.zero, TouchPhase.Began, TouchPhase.Ended);
        // The touch begins and ends at the same point, which should leave the character root on
        // the floor plane's height, 1.4 units ahead.
        Near(new Vector3(0, -1.4f, 1.4f), Find("CharacterRoot").transform.position);

        Log();
        // The locked page updates the name label to General but shows no model, only the unlock
        // prompt, and it must log no CharacterSelected event for General.
        Press("CharacterButton1"); // a locked page
        Frames(1);
        Assert.Equal("General", Text("CharacterName"));
        Assert.Null(Find("Hero"));
        Assert.Null(Find("General"));
        Assert.NotNull(Find("UnlockPrompt"));
        // Going back to the unlocked first page removes the prompt and logs the selection with its
        // page index 0.
        Press("CharacterButton0");
        Assert.NotNull(Find("Hero"));
        Assert.Null(Find("UnlockPrompt"));
        var log = Log();
        Assert.DoesNotContain("CharacterSelected/General", log);
        Assert.Contains("GA event: Characters/CharacterSelected/Hero/0", log);
    }

    [Fact]
    public void CameraButtonAsksToUnlockALockedPageOrTakesThePicture()
    {
        ToMainMenu();
        Go("CharactersButton");
        // The first press only scrolls to the locked page, and the second press opens its camera,
        // which sends the user to the unlock screen instead of taking a picture.
        Press("CharacterButton1"); // scrolls to the page
        Press("CharacterButton1"); // the page's camera
        Wait(1.1f);
        Assert.Equal("SignageUnlock", Current());
        Assert.Equal("characters", Service<UnlockingManager>("UnlockingManager").RequestedUnlock);
        // No screenshot file may exist after the locked camera press; the same file name is
        // checked after the unlocked press below.
        Assert.False(File.Exists(DataFile("screenshot.png")));
        Back();
        Assert.Equal("Characters", Current());

        Press("CharacterButton0");
        // The toolbar is hidden before the capture. The file only appears after one more frame,
        // which matches ScreenCapture.CaptureScreenshot writing at the end of the frame.
        Assert.Null(Find("Toolbar"));
        Frames(1);
        Assert.True(File.Exists(DataFile("screenshot.png")));
        Wait(2.2f);
        Assert.Equal("ScreenshotShare", Current());
        Assert.NotNull(Find("Main Camera"));
        // After the share screen opens, the normal camera is back and the shown photo must be 1920
        // pixels tall.
        Assert.Equal(1920, Get<RawImage>("Photo").texture.height);
    }

    [Fact]
    public void WithoutARKitCharactersPlaceModelsOnTheInstantTracker()
    {
        DeviceInfo.ARKitSupported = false;
        ToMainMenu();
        Go("CharactersButton");
        Assert.Equal("CharactersWikitude", Current());
        Assert.Null(Find("Main Camera"));
        Assert.NotNull(Find("WikitudeCamera"));
        // The Wikitude variant shows a single characters-unlocked dialog, and answering it must
        // store FloorTrackInstructionsSeen in the preferences.
        Assert.StartsWith("CHARACTERS UNLOCKED!", Assert.Single(Dialogs()));
        Answer();
        Assert.True(Prefs.GetBoolValue("FloorTrackInstructionsSeen"));

        var tracker = Find("InstantTracker").transform;
        Log();
        Press("CharacterButton1");
        Frames(1);
        // Each page press replaces the tracker's children, so exactly one model child is expected:
        // the locked placeholder for page 1, then the hero model for page 0.
        Assert.Equal("LockedModel(Clone)", tracker.Cast<Transform>().Single().name);
        Press("CharacterButton0");
        Frames(1);
        Assert.Equal("HeroModel(Clone)", tracker.Cast<Transform>().Single().name);
        Assert.Contains("GA event: Characters/CharacterSelected/General/0", Log());

        // Pressing the current page's button again takes the picture and leads to the share
        // screen, as in the ARKit test.
        Press("CharacterButton0");
        Wait(2.2f);
        Assert.Equal("ScreenshotShare", Current());
        Assert.NotNull(Find("Main Camera"));
    }

    [Theory]
    [InlineData(true, "Environment", "ARCamera")]
    [InlineData(false, "WakandaWikitude", "WikitudeCamera")]
    public void TheWorldOpensOnlyInAStore(bool arkit, string screen, string camera)
    {
        DeviceInfo.ARKitSupported = arkit;
        ToMainMenu();
        Go("EnvironmentButton");
        Assert.Equal(screen, Current());
        // With no location set, the world screen only shows the visit-a-store dialog and creates
        // no camera; answering it returns to the main menu after about a second.
        Assert.StartsWith("Visit your local Jalvavia", Assert.Single(Dialogs()));
        Assert.Null(Find(camera));
        Answer();
        Wait(1.1f);
        Assert.Equal("MainMenu", Current());
        Assert.NotNull(Find("Main Camera"));

        // Once a location is set, the same button opens the AR camera in place of the main camera
        // and no visit dialog appears.
        Input.location.SetLocation(60.1699f, 24.9384f);
        Go("EnvironmentButton");
        Assert.Equal(screen, Current());
        Assert.NotNull(Find(camera));
        Assert.Null(Find("Main Camera"));
        Assert.DoesNotContain(Dialogs(), d => d.StartsWith("Visit"));
    }

    [Fact]
    public void FaceFeaturePointsScaleTheMaskAndHideTheBackdrop()
    {
        ToMainMenu();
        Go("FaceTrackingButton");
        // Unlike the other AR screens, the face screen keeps the main camera under App and only
        // disables it, enabling FaceCamera instead; the test ends by checking it is enabled again.
        Assert.False(App.transform.Find("Main Camera").GetComponent<Camera>().enabled);
        Assert.True(Get<Camera>("FaceCamera").enabled);
        Frames(1);
        Assert.NotNull(Find("Backdrop"));
        Assert.Equal(Vector3.one, Find("HeadRoot").transform.localScale);

        void Point(int g, int i, float x, float y, float z) => VisageTrackerNative.SetFeaturePoint(g, i, new Vector3(x, y, z));
        Point(11, 1, 0, 0.1f, 0);
        Point(12, 1, 0, 0, 0);
        Point(2, 1, 0, -0.12f, 0);
        Point(9, 3, -0.08f, 0, 0.02f);
        Point(10, 7, 0, 0, 0.08f);
        // Five of the six points the mask uses are set here, so the backdrop must still be present
        // and the head must not be rescaled until the last one arrives.
        Frames(1); // one point still missing
        Assert.NotNull(Find("Backdrop"));
        Point(10, 8, 0.08f, 0, 0.02f);
        Frames(1);
        Assert.Null(Find("Backdrop"));
        var scale = Find("HeadRoot").transform.localScale;
        // These expected scale values follow from the six point positions set above, so moving any
        // point changes them.
        Assert.Equal(0.13f / 0.15f, scale.x, 4);
        Assert.Equal(1.2f, scale.y, 4);
        Assert.Equal(0.4f, scale.z, 4);

        Log();
        Press("FlipButton");
        // The flip button is checked only through its log line.
        Assert.Contains("VisageTracker: back camera", Log());
        Go("MainMenuButton");
        Assert.True(Get<Camera>("Main Camera").enabled);
    }

    [Fact]
    public void RecognisedSignUnlocksTheRequestedCharactersForGood()
    {
        ToMainMenu();
        Go("CharactersButton");
        Press("CharacterButton1");
        Press("CharacterButton1");
        Wait(1.1f);
        Assert.Equal("SignageUnlock", Current());
        Assert.NotNull(Find("ImageTracker"));
        // A recognised image other than the requested unlock must raise no dialog.
        ImageTracker.Recognize("poster");
        Frames(1);
        Assert.Empty(Dialogs());
        ImageTracker.Recognize("characters");
        // The unlock dialog is asserted without advancing a frame, so it must appear as soon as
        // the requested image is recognised.
        Assert.Equal("Content unlocked!", Assert.Single(Dialogs()));
        Answer();
        Wait(1.2f);
        Assert.Equal("Characters", Current());
        // After the unlock, every lock icon is gone and page 2's Inventor model can be shown.
        Assert.Null(Find("Lock"));
        Press("CharacterButton2");
        Assert.NotNull(Find("Inventor"));

        // Relaunching the app and reopening the characters screen checks that the unlock is kept
        // after a restart rather than only for the session.
        Launch();
        Wait(2.1f);
        Go("CharactersButton");
        Assert.Null(Find("Lock"));
    }
}
