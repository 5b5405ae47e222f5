using System;
using UnityEngine;

/// <summary>
/// The start: builds the scene, runs one frame, then runs one typed command per line from standard
/// input; end of input quits (and so saves), as "quit" does.
/// </summary>
public static class Program
{
    public static void Main()
    {
        var commands = new Commands();
        Console.Write(Commands.Capture(() =>
        {
            SceneBuilder.Build();
            Engine.Frame(Commands.FrameTime);
        }));

        string line;
        while (!commands.Quitted && (line = Console.ReadLine()) != null)
        {
            line = line.Trim();
            if (line.Length == 0 || line.StartsWith("#")) continue;
            Console.WriteLine("> " + line);
            Console.Write(commands.Run(line));
        }
        if (!commands.Quitted) Console.Write(commands.Run("quit"));
    }
}
