/*
 * Runs Example.Main with the console redirected to a string and checks that the report holds the
 * expected sentence for each component it exercises.
 */
using System;
using System.IO;
using Xunit;

/// <summary>The example runs each component that no scene uses and tells what it did.</summary>
public class ExampleTests
{
    [Fact]
    public void EachComponentDoesItsJob()
    {
        // The previous writer is kept and put back in finally, so a Main that throws still leaves
        // later tests writing to the real console.
        TextWriter console = Console.Out;
        var output = new StringWriter();
        Console.SetOut(output);
        try
        {
            Example.Main();
        }
        finally
        {
            Console.SetOut(console);
        }
        string s = output.ToString();
        Assert.Contains("camera at (17.0, -1.0, -15.0)", s);
        Assert.Contains("then 0.2 forward: going backwards True, at 4.5 forward: False", s);
        Assert.Contains("Touchpad: swipe (350,200)->(420,260): frame angularVelocity -280.7, velocity (0.0, 4.2)", s);
        Assert.Contains("frame angularVelocity -280.7 -> -318.6", s);
        Assert.Contains("a tap, then swipe (350,200)->(350.5,200): frame angularVelocity 0.0", s);
        Assert.Contains("at 3 s playing False, CFX3_Demo_Translate enabled False", s);
        Assert.Contains("destroyed True; with OnlyDeactivate: kept True, active False", s);
        Assert.Contains("a frame later, emission True, playing True", s);
        Assert.Contains("turned 90 deg round the centre", s);
    }
}
