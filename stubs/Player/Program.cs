// Part of the stand-in player (Unity's player executable is not here): reads commands from standard input.
using System;
using System.IO;
using UnityEngine;

static class Program
{
    static void Main(string[] args)
    {
        string prefs = Path.Combine(Directory.GetCurrentDirectory(), "playerprefs.txt");
        for (int i = 0; i + 1 < args.Length; i++)
        {
            if (args[i] == "--prefs")
            {
                prefs = Path.GetFullPath(args[i + 1]);
            }
        }
        Game.Boot(prefs);
        bool echo = Console.IsInputRedirected;
        string line;
        while ((line = Console.ReadLine()) != null)
        {
            if (echo && line.Trim().Length > 0)
            {
                Console.WriteLine("> " + line.Trim());
            }
            string output = Game.Command(line);
            if (output.Length > 0)
            {
                Console.WriteLine(output);
            }
            if (line.Trim() == "quit")
            {
                break;
            }
        }
        // Unity saves PlayerPrefs on quit; this does so explicitly.
        PlayerPrefs.Save();
    }
}
