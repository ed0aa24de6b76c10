using System;
using UnityEngine;

/// <summary>
/// The start: opens the menu, then reads one line of input at a time from standard input (see
/// Host.Run) and prints what the screen shows after it. Empty lines and lines starting with # are
/// skipped. It ends with the input or when the game quits.
/// </summary>
public static class Program
{
    public static void Main()
    {
        Host.Start();
        Console.Write(Host.Screen());
        string line;
        while (!Application.quitRequested && (line = Console.ReadLine()) != null)
        {
            line = line.Trim();
            if (line == "" || line.StartsWith("#"))
            {
                continue;
            }
            Console.WriteLine("> " + line);
            try
            {
                Console.Write(Host.Run(line));
            }
            catch (Exception e)
            {
                Console.WriteLine("cannot do that here: " + e.Message);
            }
        }
    }
}
