// The start: loads the scene and runs the host on the commands typed on standard input.
using System;
using System.IO;
using UnityHost;

public static class Program
{
    public static void Main(string[] args)
    {
        Host.RealTime = true;
        Host.Reset(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "IPTVPlayer"), true);
        Scene.Load();
        Host.RunInput(Console.In);
    }
}
