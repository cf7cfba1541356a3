/*
 * Tests play the default track, or one picked from the menu, by placing the bike frame at chosen
 * points and angles, pressing keys and tapping on-screen controls. They then check the printout
 * and static state for scores, deaths, timing, music and each element's behaviour. Play builds the
 * usual start: settings saved, PlayTrack loaded directly and the bike on the ground at x 5.
 * TricksPerformed decides which tap sequences make a trick, and completedTracks which skins are
 * open.
 */
using System;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>The PlayTrack scene and the rules they rest on. `place` stands in for the
/// bike's motion: on the default track (City 1) the ground is at y 0 (the bike stands on it with the frame
/// at y 1), the zombie at x 30, fire from 50 to 60, the gascan at 190.</summary>
public class PlayTests
{
    // The default track, loaded straight after the menu, its bike on the ground at x 5.
    static Game Play(int tricksPerformed = 0, int completedTracks = 0)
    {
        var g = new Game(completedTracks: completedTracks);
        Settings.Instance.TricksPerformed = tricksPerformed;
        Settings.Instance.Write();
        g.Start();
        // Loading PlayTrack with no level picked gives the default track; the waits let it build
        // before and after the bike is placed.
        Application.LoadLevel("PlayTrack");
        g.Do("wait 0.1", "place frame 5 1", "wait 0.1");
        return g;
    }

    // Turns the bike through the angles in the air, then lands it upright.
    static string Air(Game g, params float[] angles)
    {
        foreach (float a in angles)
            g.Do(FormattableString.Invariant($"place frame 10 6 {a}"));
        return g.Do("place frame 12 1 0", "wait 0.1");
    }

    [Fact]
    public void PickATrackKillTheZombieAndReachTheGascan()
    {
        using (var g = new Game().Start())
        {
            g.Do(g.TapOn("playBtn"));
            // After the 2.5 s wait and a frame on the ground, the clock still reads 0.00 until D
            // is pressed.
            g.Do(g.TapOn("\"City 1\""), "wait 2.5", "place frame 5 1");
            Assert.Contains("time \"0.00\"", g.Do("wait 0.1"));
            Assert.DoesNotContain("time \"0.00\"", g.Do("key D"));
            Assert.Contains("Zombie Kill / 1000", g.Do("place frame 30 1"));
            Assert.Contains("gascan", g.Do("place frame 190 1", "wait 0.5"));
            Assert.Contains("== LevelComplete", g.Do("wait 3"));
        }
    }

    [Fact]
    public void ToolbarOpensMutesChangesTheBikeAndGoesBack()
    {
        using (var g = Play(completedTracks: 9))
        {
            g.Do(g.TapOn("gripper"), "wait 0.5");
            Assert.Contains("sound [soundOff]", g.Do(g.TapOn("sound [")));
            Assert.True(Settings.Instance.SoundMuted);
            Assert.Contains("frame [trialbikeframe]", g.Do(g.TapOn("skinBike"), "wait 0.1"));
            Assert.Contains("reset [reset]", g.Player.Screen());
            Assert.DoesNotContain("edit [edit]", g.Player.Screen());
            Assert.Contains("== TrackSelect", g.Do(g.TapOn("back [back]")));
        }
    }

    [Fact]
    public void OriginStartsTheLevelMusicAndTheGascanFadesItOut()
    {
        using (var g = new Game().Start())
        {
            g.Do(g.TapOn("playBtn"));
            string screen = g.Do(g.TapOn("\"City 1\""), "wait 2.5");
            Assert.DoesNotContain(MusicManager.Instance.audioTracks[0].name, screen);
            Assert.Contains("(volume 1.0)", screen);
            // Reaching the gascan lowers the music volume within 0.3 s, and a second later the
            // music line is gone.
            Assert.Contains("(volume 0.", g.Do("place frame 190 1", "wait 0.3"));
            Assert.DoesNotContain("  music", g.Do("wait 1"));
        }
    }

    [Fact]
    public void FlipsScoreOnLandingByDirection()
    {
        using (var g = Play())
        {
            // Angles rising from 0 to 330 make a backflip and angles falling from 330 to 60 a
            // frontflip; each scores 150 on landing, so the trick score is 300.
            Assert.Contains("1x Backflip! / 150", Air(g, 0, 90, 180, 270, 330));
            Assert.Contains("1x Frontflip! / 150", Air(g, 0, 330, 240, 150, 60));
            Assert.Equal(300, Scorer.TrickScore);
        }
    }

    [Fact]
    public void LockedTricksAreRefusedAndLandingMidTrickKills()
    {
        using (var g = Play(tricksPerformed: 1))
        {
            string red = g.TapOn("trickRed"), green = g.TapOn("trickGreen"), blue = g.TapOn("trickBlue");
            // With one trick performed, red, green, blue is refused, so no trick starts.
            g.Do("place frame 10 6", "wait 0.1", red, green, blue);
            Assert.False(Utils.Rider.performingTrick);
            // Blue, green, red half a second later makes Lazy Boy for 300 and unlocks the next
            // trick; landing 0.1 s into it kills the rider.
            string trick = g.Do("wait 0.5", blue, green, red);
            Assert.Contains("Lazy Boy! / 300", trick);
            Assert.Contains("rider pose -1 -> 10,", trick);
            Assert.True(Settings.Instance.TrickJustUnlocked);
            g.Do("place frame 12 1 0", "wait 0.1");
            Assert.True(Utils.Rider.IsDead);
            Assert.Contains("== TrackSelect", g.Do("key Escape"));
        }
    }

    [Fact]
    public void FireKillsAfterOneAndAHalfSecondsOnIt()
    {
        using (var g = Play())
        {
            // Lifting the bike off the fire after 1 s starts the count again: 1.4 s back on it is
            // not enough, while 0.2 s more, 1.6 s in all, passes 1.5 s and sets the rider alight.
            Assert.Contains("fireEmitter(Clone) (particles)", g.Do("place frame 55 1", "wait 1", "place frame 55 6", "place frame 55 1", "wait 1.4"));
            Assert.False(Utils.Rider.IsDead);
            Assert.Contains("riderFire (particles)", g.Do("wait 0.2"));
            Assert.True(Utils.Rider.IsDead);
        }
    }

    [Fact]
    public void ZombiesScoreOnceByContactOrByAHeadBurstDuringATrick()
    {
        using (var g = Play(tricksPerformed: 2))
        {
            // Touching the zombie, lifting off and touching it again scores it only once, 1000
            // points.
            Assert.Contains("zombies \"0\"", g.Do("place frame 30 1", "wait 0.1", "place frame 25 6", "place frame 30 1", "wait 0.1"));
            Assert.Equal(1000, Scorer.ZombieScore);
        }
        using (var g = Play(tricksPerformed: 2))
        {
            // Above the zombie, a red, green, blue trick bursts its head instead, for the same
            // 1000.
            g.Do("place frame 30 6", "wait 0.1", g.TapOn("trickRed"), g.TapOn("trickGreen"), g.TapOn("trickBlue"));
            Assert.Equal(1000, Scorer.ZombieScore);
            Assert.DoesNotContain("zhead [", g.Player.Screen());
            Assert.Contains("zhead (particles)", g.Player.Screen());
        }
    }

    [Fact]
    public void TheGascanStopsTheClockAndTheBikeThenEndsTheLevel()
    {
        using (var g = Play())
        {
            g.Do("hold D", "wait 0.5", "place frame 190 1", "wait 0.1");
            float time = Scorer.TrackTime;
            Assert.True(time > 0.5f && Utils.Bike.Stopped);
            Assert.Contains("== PlayTrack", g.Do("wait 1"));
            // A second after the gascan the clock has not moved and the scene is still PlayTrack;
            // two more seconds bring LevelComplete.
            Assert.Equal(time, Scorer.TrackTime);
            Assert.Contains("== LevelComplete", g.Do("wait 2"));
        }
    }

    [Fact]
    public void EveryElementIsBuiltAndMinesIceRopesHooksWheeliesAndTheGroundAct()
    {
        using (var g = Play(tricksPerformed: 1))
        {
            Assert.Contains("terrain(Clone) steel <steelCity>", g.Player.Screen());
            string[] built = Engine.LiveObjects().Select(o => o.name).ToArray();
            foreach (string e in new[] { "seesaw", "offsetSeesaw", "coasterCar", "rocket", "box", "pipe", "elevator", "zombie", "bridge", "rope", "swing", "mine", "sign", "gascan", "origin", "fireSound" })
                Assert.Contains(e + "(Clone)", built);
            // Holding the frame at 30 degrees for 1.2 s makes a wheelie, and at 330 degrees a
            // stoppie.
            Assert.Contains("Wheelie!", g.Do("place frame 10 1.2 30", "wait 1.2", "place frame 12 1 0", "wait 0.1"));
            Assert.Contains("Stoppie!", g.Do("place frame 10 1.2 330", "wait 1.2", "place frame 12 1 0", "wait 0.1"));
            Assert.Contains("[mineBlown]", g.Do("place frame 65 1", "wait 0.1"));
            // Standing on the ice at x 45 cracks it; 0.9 s later it has shattered into particles
            // and no ice terrain is left.
            Assert.Contains("terrain(Clone) ice <crackedGlass>", g.Do("place frame 45 1", "wait 0.1"));
            string shattered = g.Do("wait 0.9");
            Assert.Contains("iceEmitter(Clone) (particles)", shattered);
            Assert.DoesNotContain(" ice <", shattered);
            g.Do("place frame 99.5 4", "wait 0.1");
            Assert.True(RopeSegment.ConnectedToRope);
            // The red trick button pressed on the rope, then two placements near 109.5,11.6 with
            // 0.6 s between them, end on the hook with the rider alive.
            g.Do(g.TapOn("trickRed"), "place frame 109.5 11.6", "wait 0.6", "place frame 109.5 11.6", "wait 0.1");
            Assert.True(ShaftSwing.ConnectedToHook);
            Assert.False(Utils.Rider.IsDead);
            g.Do("place frame 120 1 180", "wait 0.1");
            Assert.True(Utils.Rider.IsDead);
        }
    }

    [Fact]
    public void TheRopesTopLinkHangsTheBikeFromTheRopesRoot()
    {
        using (var g = Play())
        {
            g.Do("wait 0.5", "place frame 99.4 14.4", "wait 0.1");
            Assert.True(RopeSegment.ConnectedToRope);
            // The frame's distance joint is anchored at 100,15, the point where the rope is
            // rooted.
            Assert.Equal(new Vector2(100f, 15f), GameObject.FindGameObjectWithTag("frame").GetComponent<DistanceJoint2D>().connectedAnchor);
        }
    }

    [Fact]
    public void ThrottleButtonStartsTheClockAndAnUpwardStrokeOnTheThumbstickLifts()
    {
        using (var g = Play())
        {
            Assert.Contains("time \"0.04\"", g.Do(g.TapOn("throttle")));
            // TapOn returns "tap x y", so parts 1 and 2 are the stick's pixel coordinates.
            string[] stick = g.TapOn("thumbstick").Split(' ');
            g.Do("place frame 5 1");
            // A 90 px stroke towards larger y takes the rider pose through 1 and gives the bike an
            // upward velocity between 5 and 10.
            Assert.Matches(@"rider pose -1 -> 1 -> -1, bike velocity \(0\.0, [5-9]\.", g.Do($"drag {stick[1]} {stick[2]} {stick[1]} {int.Parse(stick[2]) + 90}"));
        }
        using (var g = Play())
        {
            // From right of the stick to below it, through the angle 0: a forward spin.
            string[] stick = g.TapOn("thumbstick").Split(' ');
            int x = int.Parse(stick[1]), y = int.Parse(stick[2]);
            // In the air at 10,6, this stroke takes the rider pose through 0 and gives a negative
            // angular velocity.
            Assert.Matches(@"rider pose -1 -> 0 -> -1, .* angular velocity -[1-9]", g.Do("place frame 10 6", $"drag {x + 30} {y} {x} {y - 30}"));
        }
    }
}
