/*
 * Tests drive the level editor through Game's typed commands: they add elements with a toolbar
 * pick and a tap, move, pan and delete with drags and double taps, and resize or zoom with scroll
 * and pinch. They also save, reset, reopen and delete tracks in the test folder. Screen asserts
 * use printout pixels, while the saved file holds units from the origin at 30 px each. Two tests
 * read back what was saved, through Level or the editor.
 */
using System.Globalization;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>The Editor. Its camera shows 30 px per unit: the new track's
/// origin handle at 400,270, its terrain from 100,240 to 700,240. Two taps in a row at the same
/// point within 0.4 s make a double tap, so other taps there wait 0.5 s first.</summary>
public class EditorTests
{
    /// <summary>
    /// Starts at the main menu, taps the create button and lets 0.1 s pass so the editor scene has
    /// run before a test reads its screen.
    /// </summary>
    static Game Editor()
    {
        var g = new Game().Start();
        g.Do(g.TapOn("createBtn"), "wait 0.1");
        return g;
    }

    // The elements the editor or Level built: kind, tag, place, size, zombie type, outline.
    static string[] Elements()
    {
        // Sorting the lines makes the result independent of creation order, so two scenes compare
        // equal when they hold the same elements; for an object with children, the first child's
        // scale is taken as its size.
        return Engine.LiveObjects().Where(o => new[] { "box", "zombie", "swing", "terrain" }.Any(n => o.name == n + "(Clone)"))
            .Select(o => string.Join(" ", o.name, o.tag, o.transform.position, o.transform.childCount > 0 ? o.transform.GetChild(0).localScale : o.transform.localScale,
                o.GetComponent<Zombie>() == null ? "" : o.GetComponent<Zombie>().ZombieType.ToString(),
                o.GetComponent<PolygonCollider2D>() == null ? "" : string.Join(";", o.GetComponent<PolygonCollider2D>().points)))
            .OrderBy(s => s).ToArray();
    }

    [Fact]
    public void CreateOpensANewTrackWhereTapsAddElementsAndSaveWritesIt()
    {
        using (var g = Editor())
        {
            Assert.Contains("box(Clone) [box] @500,350", g.Do(g.TapOn("box ["), "tap 500 350"));
            // The two taps set the fire segment's ends: x 200 gives (200 - 400) / 30 = -6.67
            // units, which is why its saved line starts "-6.6".
            g.Do(g.TapOn("fire ["), "tap 200 100", "wait 0.5", "tap 300 130");
            string prompt = g.Do(g.TapOn("save ["));
            Assert.Matches("TextField \"[^\"]+\"", prompt);
            Assert.DoesNotContain("TextField \"Hill\"", prompt);
            Assert.Contains("\"Track Saved", g.Do("type Hill", g.TapOn("\"Save\"")));
            string[] lines = File.ReadAllLines(Path.Combine(g.Dir, "Hill.custom"));
            Assert.StartsWith("Hill|0|", lines[0]);
            // The new track's terrain, 100 to 700 px around the origin at 400, is (100 - 400) / 30
            // = -10 to (700 - 400) / 30 = 10 units; the trailing bar leaves an empty last field.
            Assert.Equal("terrain:-10,0|10,0|", lines[1]);
            Assert.Equal(4, lines[2].Split('|').Length);
            Assert.StartsWith("terrainFire:-6.6", lines[2]);
            Assert.StartsWith("box:0.5|ignored|", lines[3]);
        }
    }

    [Fact]
    public void DragMovesTheSelectedHandleOrPansAndADoubleTapDeletes()
    {
        using (var g = Editor())
        {
            // The tap selects the origin's handle; waiting 0.5 s keeps the drag's press from
            // counting as a second tap at that point, and the drag then moves the handle by 60,30.
            Assert.Contains("origin(Clone) [origin] @460,300", g.Do("tap 400 270", "wait 0.5", "drag 400 270 460 300"));
            // A drag that starts on empty space pans the view instead: 100 px left takes the
            // origin from 460 to 360.
            Assert.Contains("origin(Clone) [origin] @360,300", g.Do("wait 0.5", "drag 400 100 300 100"));
            g.Do(g.TapOn("box ["), "tap 500 350", "wait 0.5");
            Assert.DoesNotContain("box(Clone)", g.Do("tap 500 350", "tap 500 350"));
            // The terrain's end point: one point left is no terrain, so only the origin's handle stays.
            Assert.Contains("editHandle(Clone) [editHandle] @360,300", g.Do("wait 0.5", "tap 600 240", "tap 600 240"));
        }
    }

    [Fact]
    public void TheOriginOutlivesADoubleTapAndWhileItIsSelectedATapStartsANewTerrain()
    {
        using (var g = Editor())
        {
            Assert.Contains("origin(Clone) [origin] @400,270", g.Do("tap 400 270", "tap 400 270"));
            Assert.Contains("terrain(Clone) steel <steelCustom> 300,305 to 420,350", g.Do("wait 0.5", "tap 400 270", "wait 0.5", "tap 300 350"));
        }
    }

    [Fact]
    public void ACustomTrackEditedAndSavedInACommaCultureKeepsItsSignsAndSizes()
    {
        CultureInfo culture = CultureInfo.CurrentCulture;
        using (var g = new Game())
        {
            File.WriteAllText(Path.Combine(g.Dir, "Sg.custom"), "Sg|0|1/1/2014|0,-2|1.0\nterrain:-20,0|40,0|\nsign:5,-4|Ride on|false\nsign:9,-4|Boo|true\nbox:1.5|ignored|20,-1\npipe:2.5|ignored|25,-1\n");
            // Under de-DE the current culture writes numbers with a decimal comma, so the saved
            // lines show whether "1.5" and the signs survive a save.
            CultureInfo.CurrentCulture = new CultureInfo("de-DE");
            try
            {
                g.Start().Do(g.TapOn("playBtn"));
                g.Do(g.TapOn("customWorld"));
                g.Do(g.TapOn("\"Sg\""), "wait 0.1");
                g.Do(g.TapOn("gripper"), "wait 0.5");
                g.Do(g.TapOn("edit ["), "wait 0.1");
                g.Do(g.TapOn("save ["));
                g.Do(g.TapOn("\"Save\""));
            }
            finally
            {
                // Restoring in finally keeps later tests from running under the German culture
                // even when a step throws.
                CultureInfo.CurrentCulture = culture;
            }
            string[] lines = File.ReadAllLines(Path.Combine(g.Dir, "Sg.custom"));
            // The first two lines are skipped; the rest must come back with the same numbers, the
            // booleans written as True and False, and the second sign's text in capitals.
            Assert.Equal(new[] { "sign:5,-4|Ride on|False", "sign:9,-4|BOO|True", "box:1.5|ignored|20,-1", "pipe:2.5|ignored|25,-1" }, lines.Skip(2));
        }
    }

    [Fact]
    public void ScrollOrPinchResizesTheSelectedElementCyclesAZombieOrZooms()
    {
        using (var g = Editor())
        {
            // The scroll and the pinch both act on the box still selected from its placement,
            // leaving its x scale at 3.4 to three decimals.
            g.Do(g.TapOn("box ["), "tap 500 350", "scroll -1", "pinch 500 350 60 300");
            Assert.Equal(3.4f, GameObject.Find("box(Clone)").transform.localScale.x, 3);
            Assert.Contains("zhead [zhead1]", g.Do(g.TapOn("zombie ["), "tap 300 350", "scroll 1"));
            // With nothing selected (a toolbar pick deselects) the view zooms out.
            Assert.Contains("origin(Clone) [origin] @400,261", g.Do(g.TapOn("box ["), "pinch 400 100 300 60"));
        }
    }

    [Fact]
    public void EscapeSavesToTheCustomTracksWhereItPlaysAndEditThenTrashDeletesIt()
    {
        using (var g = Editor())
        {
            g.Do(g.TapOn("box ["), "tap 500 350", "key Escape", "type Hill");
            Assert.Contains("customWorld\" (selected)", g.Do(g.TapOn("\"Save\"")));
            Assert.Contains("== PlayTrack", g.Do(g.TapOn("\"Hill\""), "wait 0.1"));
            g.Do(g.TapOn("gripper"), "wait 0.5");
            Assert.Contains("box(Clone) [box] @500,350", g.Do(g.TapOn("edit ["), "wait 0.1"));
            Assert.Contains("\"Delete track?\"", g.Do(g.TapOn("trash [")));
            Assert.Contains("== TrackSelect", g.Do(g.TapOn("\"Yes\"")));
            Assert.False(File.Exists(Path.Combine(g.Dir, "Hill.custom")));
        }
    }

    [Fact]
    public void ResetSavesAndLevelBuildsTheSameElements()
    {
        using (var g = Editor())
        {
            g.Do(g.TapOn("box ["), "tap 500 350", "scroll -1");
            g.Do(g.TapOn("zombie ["), "tap 300 350", "scroll 1", "scroll 1");
            g.Do(g.TapOn("swing ["), "tap 600 400", "scroll -1");
            g.Do(g.TapOn("ice ["), "tap 200 100", "wait 0.1");
            string[] made = Elements();
            // Five elements: the box, the zombie, the swing, the track's own terrain and the new
            // ice terrain.
            Assert.Equal(5, made.Length);
            // Reset asks for a name, saves, and loads PlayTrack, where Level rebuilds the saved
            // elements for the comparison below.
            g.Do(g.TapOn("reset [editorSheet"), "type Hill");
            Assert.Contains("== PlayTrack", g.Do(g.TapOn("\"Save\""), "wait 0.1"));
            Assert.Equal(made, Elements());
        }
    }
}
