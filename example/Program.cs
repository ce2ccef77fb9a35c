using System;
using UnityEngine;

// The host's part: plays the Unity player for the game's scene and reads the device's input, one command a line.
public static class Program
{
    public static void Main()
    {
        Host.Start();
        string line;
        while (!Engine.HasQuit && (line = Console.ReadLine()) != null)
        {
            Console.Write(Host.Execute(line));
        }
    }
}
