using System;

/// <summary>
/// The start: loads Intro, then reads one command a line from standard input and prints the
/// screen after each. Debug.Log goes to standard error.
/// </summary>
public static class Program
{
    public static void Main()
    {
        var player = new Player();
        player.Start();
        Console.Write(player.Screen());
        string line;
        while (!player.Quit && (line = Console.ReadLine()) != null)
        {
            string error = player.Run(line);
            if (error != null)
                Console.WriteLine("? " + error);
            Console.Write(player.Screen());
        }
        if (player.Quit)
            Console.WriteLine("(quit)");
    }
}
