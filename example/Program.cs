using System;
using UnityEngine;

/// <summary>
/// The start: builds the scene, then plays standard input line by line, printing a status line after
/// each, and quits at its end.
/// </summary>
public static class Program
{
    public static int Main()
    {
        Scene.Build();
        string line;
        while ((line = Console.ReadLine()) != null)
        {
            line = line.Trim();
            if (line.Length == 0 || line.StartsWith("#"))
                continue;
            Console.WriteLine("> " + line);
            try
            {
                Scene.Play(line);
            }
            catch (Exception e) when (e is FormatException || e is ArgumentException || e is IndexOutOfRangeException)
            {
                Console.WriteLine("Bad input line: " + e.Message);
                continue;
            }
            Console.WriteLine(Scene.Status());
        }
        Engine.Quit();
        return 0;
    }
}
