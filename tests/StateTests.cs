/*
 * Checks the app's state flow end to end: each test starts the app through the shared test base,
 * advances time or frames, presses buttons, and then asserts on the current state name, on-screen
 * text, the log and the open dialogs. The tests rely on timing, with waits chosen to fall on
 * either side of a change, such as 1.9 and 2.1 seconds around the end of the splash, or 0.3, 0.6
 * and 1.1 seconds into a wipe. Static switches such as camera access and ARKit support are set
 * before the action that reads them.
 */
using System;
using SelriLia;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.XR.iOS;
using Xunit;

// The start, moving between screens, the services states get, sub-machines, the wipe, analytics, dialogs.
public class StateTests : AppTest
{
    [Fact]
    public void SplashMovesToMainMenuAfterItsWaitWithoutAWipe()
    {
        Launch();
        // The splash is still showing at 1.9 seconds, and the next 0.2 seconds carries it past its
        // wait, so the switch happens between 1.9 and 2.1 seconds.
        Wait(1.9f);
        Assert.Equal("Splash", Current());
        Assert.Equal("AR APP", Text("Logo"));
        Wait(0.2f);
        Assert.Equal("MainMenu", Current());
        // Leaving the splash uses no wipe, so no CircleWipe object exists after the change.
        Assert.Null(Find("CircleWipe"));
        Assert.Empty(Dialogs());
    }

    [Fact]
    public void WithoutCameraAccessSplashStaysAndOffersTheSettings()
    {
        // This is set before Launch so the splash finds no camera access, and 3 seconds is past
        // the normal splash wait, so the splash stays.
        OpenSettingsPlugin.CameraAccess = false;
        Launch();
        Wait(3);
        Assert.Equal("Splash", Current());
        Assert.Contains("access to the camera", Assert.Single(Dialogs()));
        Assert.Equal("SETTINGS", Text("Button1"));
        Assert.Null(Find("Button2"));
        // The log is read once before answering, so the later read is taken after the dialog's
        // button has run.
        Log();
        Answer();
        Assert.Contains("OpenSettingsApp: Settings opened", Log());
        Assert.Empty(Dialogs());
        Assert.Equal("Splash", Current());
    }

    [Fact]
    public void ButtonsGoWhereTheySayAndBackFollowsTheStack()
    {
        ToMainMenu();
        Go("TermsButton");
        Assert.Equal("Terms", Current());
        var menu = Get<Animator>("HamburgerMenu");
        Press("MenuButton");
        Assert.True(menu.GetBool("Active"));
        Press("TermsButton"); // the current screen again: only its menu closes
        // One frame lets the menu animator take the closed value.
        Frames(1);
        Assert.False(menu.GetBool("Active"));
        Assert.Null(Find("CircleWipe"));
        Assert.Equal("Terms", Current());
        Go("PrivacyButton");
        Assert.Equal("Privacy", Current());
        Back();
        Assert.Equal("Terms", Current());
        Back();
        Assert.Equal("MainMenu", Current());
        Back(); // the splash is not on the stack
        Assert.Equal("MainMenu", Current());
        // With ARKit reported as unsupported, the characters button leads to the
        // CharactersWikitude state.
        DeviceInfo.ARKitSupported = false;
        Go("TermsButton");
        Go("CharactersButton"); // the menu's: the screen the device can run
        Assert.Equal("CharactersWikitude", Current());
    }

    [Fact]
    public void StatesGetTheirServicesAndLogWhatIsMissingOrMistyped()
    {
        ToMainMenu();
        Log();
        // No state has this section id, so the change is refused with a logged error, and MainMenu
        // is still current after the wait.
        Click("MainMenu", "GoToSection", "Nowhere");
        Wait(1.1f);
        Assert.Contains("Error: Attempted to changed to a stateID that doesn't exist (Nowhere)", Log());
        Assert.Equal("MainMenu", Current());

        // A sub-state's parameter missing from its own factory comes from the root factory.
        Go("TestSubButton");
        var log = Log();
        Assert.Contains("State PageOne has object parameter field AssetStore, but there is no parameter of that name available in the current factory!", log);
        Assert.Contains("State TestPageOneState did get its AssetStore parameter set", log);

        Go("ExitButton");
        Assert.Equal("TestParamState", Current());
        log = Log();
        // A missing GameObject field, a missing object field and a field whose type differs from
        // the factory's value are each logged as an error.
        Assert.Contains("Error: State TestParamState has GameObject parameter field Invalid, but there is no parameter of that name available in the current factory!", log);
        Assert.Contains("Error: State TestParamState has object parameter field Invalid2, but there is no parameter of that name available in the current factory!", log);
        Assert.Contains("Error: State TestParamState has object parameter field RootStateMachine of type UnityEngine.Transform, but the parameter value is of type SelriLia.StateMachine in the current factory", log);
        // FirebaseController resolves without a message, no field declared as StateMachine is
        // reported, and no exception reaches the log.
        Assert.DoesNotContain("field FirebaseController", log);
        Assert.DoesNotContain("of type SelriLia.StateMachine, but", log);
        Assert.DoesNotContain("Exception", log);
    }

    [Fact]
    public void SubMachinesStepTheirPagesAndPutThePageUIUnderTheRoot()
    {
        ToMainMenu();
        Go("TestSubButton");
        Assert.Equal("TestSub", Current());
        Assert.Equal("PageOne", Current("TestSub"));
        Press("PreviousButton"); // nothing before the first page
        Wait(1.1f);
        Assert.Equal("PageOne", Current("TestSub"));
        Go("NextButton");
        Assert.Equal("PageTwo", Current("TestSub"));
        Go("NextButton");
        Go("NextButton");
        Assert.Equal("PageFour", Current("TestSub"));
        Go("NextButton"); // nothing after the last
        Assert.Equal("PageFour", Current("TestSub"));
        Go("PreviousButton");
        Assert.Equal("PageThree", Current("TestSub"));
        Go("ExitButton");
        Assert.Equal("TestParamState", Current());
        // Going back restores TestSub at its first page, not at PageThree where it was left.
        Back();
        Assert.Equal("TestSub", Current());
        Assert.Equal("PageOne", Current("TestSub"));
        Back();

        Go("ExperienceButton");
        Assert.Equal("Experience", Current());
        Assert.Equal("UIPage", Current("Experience"));
        // The page's UI is moved under UIRoot, so UIPage keeps no Canvas child of its own.
        Assert.Equal("UIRoot", Find("PageUI").transform.parent.name);
        Assert.Null(Find("UIPage").transform.Find("Canvas"));
        Assert.False(Get<Animator>("HamburgerMenu").GetBool("Active"));
    }

    [Fact]
    public void TheWipeFillsFromTheTapBeforeTheChangeAndEmptiesAfter()
    {
        ToMainMenu();
        // The tap at (540, 480) is where the wipe circle starts.
        Input.SetMousePosition(new Vector3(540, 480, 0));
        Press("TermsButton");
        Wait(0.3f);
        var mask = Get<Image>("CircleWipe");
        Assert.NotNull(Find("Copyright"));
        Assert.Equal("MainMenu", Current());
        Assert.Equal(0.5f, mask.color.r, 3);
        Assert.Equal(0.25f, mask.color.g, 3);
        Assert.Equal(0f, mask.color.b);
        Assert.InRange(mask.color.a, 0.4f, 0.8f);
        // By 0.6 seconds the state has changed while the wipe still covers the screen, and by 1.1
        // seconds the wipe and the old screen's content are gone.
        Wait(0.3f);
        Assert.Equal("Terms", Current());
        Assert.NotNull(Find("CircleWipe"));
        Wait(0.5f);
        Assert.Null(Find("CircleWipe"));
        Assert.Null(Find("Copyright"));
        // The captured image keeps its final colour, with blue and alpha at 1.
        Assert.Equal(new Color(0.5f, 0.25f, 1f, 1f), mask.color);
    }

    [Theory]
    [InlineData(true, "GA screen: MainMenu", "GA event: Unlocks/Unlocked/frame_date/0", "GA event: StorePresence/Entered//0",
        "GA event: StorePresence/Left//0", "GA event: Unlocks/Unlocked/frame_store/0")]
    [InlineData(false, "Analytics screen change: MainMenu", "Analytics event - Category: Unlocks, Action: Unlocked, Label: frame_date, Value: 0",
        "Analytics event - Category: StorePresence, Action: Entered, Label: , Value: 0", "Analytics event - Category: StorePresence, Action: Left, Label: , Value: 0")]
    public void AnalyticsSendsOrLogsScreensUnlocksAndStoreVisits(bool enabled, params string[] expected)
    {
        Launch();
        // Analytics is switched on the app's ParamBinder before the splash ends, so the first
        // MainMenu screen event already follows the setting.
        Set(App.GetComponent<ParamBinder>(), "enableAnalytics", enabled);
        Wait(2.1f);
        // Two location fixes one frame apart give the StorePresence Entered event and then the
        // Left event.
        Input.location.SetLocation(60.1699f, 24.9384f);
        Frames(1);
        Input.location.SetLocation(61f, 25f);
        Frames(1);
        var log = Log();
        Assert.Contains("GA session start", log);
        foreach (var line in expected) Assert.Contains(line, log);
        // A session start is logged in both modes, but only the enabled mode writes GA screen
        // lines; the disabled mode logs the plain Analytics lines.
        Assert.Equal(enabled, log.Contains("GA screen"));
    }

    [Fact]
    public void DialogsCloseOneAtATimeWithTheirOwnCallbacks()
    {
        ToMainMenu();
        Go("CharactersButton");
        // Finding a floor plane opens a second dialog on top of the placement instructions.
        UnityARSessionNativeInterface.AddFloorPlane(-1.4f);
        Frames(1);
        var open = Dialogs();
        // Dialogs() lists the oldest first, and both are single-button dialogs with no divider.
        Assert.Equal(2, open.Length);
        Assert.StartsWith("To reveal", open[0]);
        Assert.StartsWith("FLOOR FOUND!", open[1]);
        Assert.Null(Find("Button2"));
        Assert.Null(Find("Divider"));

        Answer(1, "To reveal"); // the older one
        Assert.StartsWith("FLOOR FOUND!", Assert.Single(Dialogs()));
        // Closing the instructions dialog alone leaves the seen flag false; the FLOOR FOUND
        // dialog's answer sets it.
        Assert.False(Prefs.GetBoolValue("CharacterPlaceInstructionsSeen"));
        Answer();
        Assert.Empty(Dialogs());
        Assert.True(Prefs.GetBoolValue("CharacterPlaceInstructionsSeen"));

        var manager = Get<DialogBoxManager>("App");
        var canvas = Get<Canvas>("UI");
        string said = null;
        // Giving a cancel text builds the second button and the divider, and Answer(2) runs the
        // cancel callback.
        manager.PresentCancellableDialog(canvas, "Sure?", "YES", "NO", () => said = "yes", () => said = "no");
        Assert.Equal("NO", Text("Button2"));
        Assert.NotNull(Find("Divider"));
        Answer(2);
        Assert.Equal("no", said);
        // With a null cancel text only one button is built, and Answer() runs the confirm
        // callback.
        manager.PresentCancellableDialog(canvas, "Only", "OK", null, () => said = "ok");
        Assert.Null(Find("Button2"));
        Answer();
        Assert.Equal("ok", said);
        Assert.Empty(Dialogs());
    }
}
