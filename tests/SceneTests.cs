/*
 * Checks the scene-level scripts against scripted input frames. It covers syncing of environment
 * values between the component and its shared statics, the score game and its hit rules, and the
 * slider panel with its buttons and labels. It also covers camera switching, the crosshair, mouse
 * look and walking, slow motion and cursor lock, the wind arrow and the spinner. Most tests build
 * the example range; the others build a bare scene with only the objects under test.
 */
using TrueBullet;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class SceneTests
{
    [Fact]
    public void EnvironmentValuesBecomeSharedAndLaterChangesOnEitherSideAreTakenUp()
    {
        Host.NewScene();
        Environment_True environment = new GameObject("Ground").AddComponent<Environment_True>();
        Host.Set(environment, "windNorth", 5f);
        Play.Run("");
        // The wind vector puts east on x and north on z; x is 20 here although only north was set,
        // so east keeps the component's existing value.
        Assert.Equal(new Vector3(20, 0, 5), Environment_True.windVelocity_s);
        Host.Set(environment, "latitude", 10f);
        Environment_True.windEast_s = -3;
        // Each field here changes on one side only, and the next frames carry each change across
        // to the other side.
        Play.Run("10:");
        Assert.Equal(10, Environment_True.latitude_s);
        Assert.Equal(-3, Play.Get<float>(environment, "windEast"));
        Assert.Equal(new Vector3(-3, 0, 5), Environment_True.windVelocity_s);
        // When both sides change, the shared value wins.
        Host.Set(environment, "altitude", 100f);
        Environment_True.altitude_s = 200;
        Play.Run("10:");
        Assert.Equal(200, Play.Get<float>(environment, "altitude"));
    }

    [Fact]
    public void TheScoreGameCountsPointsRunsOutToAFinalScoreAndRestarts()
    {
        GUI_True report = Play.Range().GetComponent<GUI_True>();
        Host.Set(report, "gameDuration", 1f);
        Play.Run("Fire1", "10:");
        // The expected points come from the report's own values, as distance over velocity times
        // ten.
        float points = report.distance / report.Velocity * 10;
        Assert.Contains("You hit " + points + " points", Play.Run(""));
        string over = Play.Run("40:");
        Assert.Contains("Your final score is " + points + " points", over);
        Assert.Contains("button (240, 1, 100, 60) RGBA(0, 1, 1, 1): Right click", over);
        // The click at (250, 10) lands inside the button rectangle printed above, which spans x
        // 240 to 340 and y 1 to 61.
        string restarted = Play.Run("click=250,10", "");
        Assert.Contains("Score = 0\n", restarted);
        Assert.Contains("Restarted game", restarted);
    }

    static string Report(GUI_True report, string hit, float distance)
    {
        report.hitTransform = hit;
        report.distance = distance;
        report.Velocity = 500;
        return Play.Run("");
    }

    [Fact]
    public void GroundCostsTwoTheSameBoxTwiceScoresNothingAndHitPlanesAndTarget88AreIgnored()
    {
        Host.NewScene();
        GUI_True report = new GameObject("Main Camera").AddComponent<GUI_True>();
        // The score goes to 2 after Target50 and stays at 2 on the same box. It drops to 0 after
        // Ground, and Target88 and the hit plane then leave it at 0.
        Assert.Contains("Score = 2\n", Report(report, "Target50", 100));
        string same = Report(report, "Target50", 101);
        Assert.Contains("Score = 2\n", same);
        Assert.Contains("Same box, zero points!", same);
        Assert.Contains("Score = 0\n", Report(report, "Ground", 102));
        Assert.Contains("Score = 0\n", Report(report, "Target88", 103));
        string plane = Report(report, "HitPlane(Clone)", 104);
        Assert.Contains("Score = 0\n", plane);
        // The hit plane still prints a miss message although the score does not move.
        Assert.Contains("You missed -2 points", plane);
    }

    [Fact]
    public void PanelSlidersSetTheirValuesThePointerHoldsFireAndButtonsFlipTheFlags()
    {
        Gun_True gun = Play.Range().GetComponent<Gun_True>();
        // The second line moves Speed from 40 to 20, so the last value set is the one kept.
        Play.Run("WindEast=-10 WindNorth=3 CycleTime=0.2 Speed=40 Cd=0.4 Diameter=0.1 Mass=0.1 Latitude=-30 Ricochets=3.7 RicochetVolume=0.8", "Speed=20");
        Assert.Equal((-10f, 3f, -30f), (Environment_True.windEast_s, Environment_True.windNorth_s, Environment_True.latitude_s));
        // Speed 20 gives 400, and diameter and mass of 0.1 give 0.01, the squares of the slider
        // values; the ricochet count of 3.7 is cut to 3.
        Assert.Equal((0.2f, 400f, 0.4f, 3, 0.8f), (gun.fireCycleTime, gun.bulletSpeed, gun.Cd, gun.ricochetMaxBounces, gun.ricochetSoundVolume));
        Assert.Equal(0.01f, gun.bulletDiameter, 5);
        Assert.Equal(0.01f, gun.bulletMass, 5);
        // While the pointer is over the panel, Fire1 does not shoot; an empty pointer value clears
        // that, and fire works again.
        Assert.Equal(0, Play.Count(Play.Run("pointer=Panel", "Fire1"), "sound gunshot"));
        Assert.Equal(1, Play.Count(Play.Run("pointer=", "Fire1"), "sound gunshot"));
        Play.Run("Autoreload", "Autofire");
        Assert.False(gun.autoReload);
        Assert.False(gun.automaticGun);
    }

    [Fact]
    public void APanelWithNoGunWarnsAndLeavesTheGunHandlersIdle()
    {
        Host.NewScene();
        GUI_Panel_True panel = new GameObject("Panel").AddComponent<GUI_Panel_True>();
        Assert.Contains("warning: The slider GUI does not work", Play.Run(""));
        // The handlers are called directly and must return quietly with no gun to act on.
        panel.PointerEnterPanel();
        panel.BulletSpeed_Changed(20);
        Assert.Null(panel.gunScript);
    }

    [Fact]
    public void SliderLabelsShowTheValueOnChangeAndUnderTheMouseThenTheirOwnText()
    {
        Play.Range();
        // The first OnGUI sets each label back to its own text.
        string changed = Play.Run("", "Latitude=45 Speed=20");
        Assert.Contains("text LatitudeLabel: 45", changed);
        // The label shows 400, the value set on the gun, not the slider's 20.
        Assert.Contains("text SpeedLabel: 400", changed);
        Assert.Contains("text WindEastLabel: 20", Play.Run("mouse=100,80"));
        // At this mouse position the wind label is back to its text while the speed label shows
        // its value.
        string quadratic = Play.Run("mouse=100,200");
        Assert.Contains("text WindEastLabel: Wind east", quadratic);
        Assert.Contains("text SpeedLabel: 400", quadratic);
        Assert.Contains("text SpeedLabel: Speed", Play.Run("mouse=0,0"));
    }

    [Fact]
    public void AButtonHidesItselfAndShowsItsPartner()
    {
        Play.Range();
        // Hiding the panel stops the sliders from being drawn and removes the pressed button
        // itself.
        Assert.DoesNotContain("slider WindEast", Play.Run("HidePanel"));
        Assert.Null(Host.Find<Button>("HidePanel"));
        Assert.Contains("slider WindEast", Play.Run("ShowPanel"));
        Assert.Null(Host.Find<Button>("ShowPanel"));
    }

    [Fact]
    public void CRidesWithTheLastBulletVSwitchesToTheWorldCameraAndTheViewComesBackOnRepool()
    {
        Play.Range();
        Assert.Contains("camera BulletCamera", Play.Run("Mouse_Y=20 Fire1", "C", ""));
        Assert.DoesNotContain("camera BulletCamera", Play.Run("C", ""));
        string world = Play.Run("V", "");
        Assert.Contains("camera World Camera", world);
        Assert.DoesNotContain("camera Main Camera", world);
        // V is a toggle: a second press brings the main camera back.
        Assert.Contains("camera Main Camera", Play.Run("V", ""));
        Assert.Contains("camera BulletCamera", Play.Run("C", ""));
        // After 250 frames the bullet has gone back to the pool, and the view returns to the main
        // camera without any key.
        string repooled = Play.Run("250:");
        Assert.DoesNotContain("camera BulletCamera", repooled);
        Assert.Contains("camera Main Camera", repooled);
    }

    [Fact]
    public void WithNoWorldCameraTheBulletCameraWarnsAndStaysOff()
    {
        Host.NewScene();
        GameObject main = new GameObject("Main Camera", typeof(Camera), typeof(AudioListener));
        main.tag = "MainCamera";
        main.AddComponent<Gun_True>();
        main.AddComponent<BulletCamera_True>();
        string printed = Play.Run("Fire1", "C", "");
        // With no World Camera in the scene, the script reports failure, and C never switches to
        // the bullet view.
        Assert.Contains("warning: BulletCamera script on Main Camera failed to initiate", printed);
        Assert.DoesNotContain("camera BulletCamera", printed);
    }

    [Fact]
    public void TheCrosshairIsDrawnAtTheScreenCentre()
    {
        Play.Range();
        // 945 and 525 are the screen centre less half of the 30-pixel crosshair.
        Assert.Contains("texture (945, 525, 30, 30) crosshair", Play.Run(""));
    }

    [Fact]
    public void TheMouseTurnsAndPitchesWithinTheLimitsTheAxesWalkAndFire2Zooms()
    {
        Transform head = Play.Range().transform;
        Play.Run("Mouse_X=10");
        Assert.Equal(10, Vector3.Angle(Vector3.forward, head.forward), 3);
        Play.Run("10: Mouse_Y=50");
        // Ten frames of Mouse_Y 50 go far past the limit, so the pitch ends clamped between 75 and
        // 80.5 degrees above the horizontal.
        Assert.InRange(Vector3.Angle(head.forward, new Vector3(head.forward.x, 0, head.forward.z)), 75, 80.5f);
        Play.Run("50: Vertical=1");
        // Fifty walking frames move the head 10 units across the ground while its height stays at
        // 1.6.
        Assert.Equal(10, new Vector3(head.position.x, 0, head.position.z).magnitude, 3);
        Assert.Equal(1.6f, head.position.y, 5);
        // Holding Fire2 narrows the field of view to 15; a frame without it restores 60.
        Assert.Contains("fov 15", Play.Run("Fire2"));
        Assert.Contains("fov 60", Play.Run(""));
    }

    [Fact]
    public void NTogglesSlowMotionAndLTheCursorLock()
    {
        Play.Range();
        // Pressing N and L together sets slow motion to 0.3 and locks and hides the cursor;
        // pressing both again restores 1 and None.
        string printed = Play.Run("N L");
        Assert.Contains("Cursor locked", printed);
        Assert.Contains("timeScale 0.3, cursor Locked hidden", printed);
        Assert.Contains("timeScale 1, cursor None\n", Play.Run("", "N L"));
    }

    [Fact]
    public void TheWindArrowTurnsWithTheWindAndScalesWithItsSquareRootBesideTheNorthArrow()
    {
        Play.Range();
        Play.Run("");
        Transform wind = Host.Find<Transform>("WindArrow(Clone)");
        // The east wind of 20 points the arrow along +x, and its length is 0.01 times the square
        // root of the wind speed.
        Assert.Equal(Vector3.right, wind.forward);
        Assert.Equal(0.01f * Mathf.Sqrt(20), wind.localScale.x, 5);
        Assert.Equal(Vector3.forward, Host.Find<Transform>("NorthArrow(Clone)").forward);
        Play.Run("WindEast=0 WindNorth=-5");
        // A wind of 5 toward the south points the arrow along -z and scales it by the square root
        // of 5.
        Assert.Equal(-Vector3.forward, wind.forward);
        Assert.Equal(0.01f * Mathf.Sqrt(5), wind.localScale.x, 5);
    }

    [Fact]
    public void TheSpinnerTurnsByAmountDegreesASecond()
    {
        Play.Range();
        // After 50 frames the spinner stays at its position and faces +x.
        Assert.Contains("renderer Spinner at (-5, 1, 20) facing (1, 0, 0)", Play.Run("50:"));
    }
}
