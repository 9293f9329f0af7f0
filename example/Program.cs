using System;
using UnityEngine;

/// <summary>
/// dotnet run --project example -- [REWARD]: builds the scene for the reward, runs one frame, then
/// runs the commands read from standard input, one a line.
/// </summary>
public static class Program
{
    public static int Main(string[] args)
    {
        GameScene scene = GameScene.Build(args.Length > 0 ? args[0] : null);
        Host.Frame();
        var commands = new Commands(scene, Console.Out);
        string line;
        while ((line = Console.In.ReadLine()) != null)
        {
            try
            {
                commands.Execute(line);
            }
            catch (Exception e)
            {
                Console.WriteLine("error: " + e);
            }
        }
        return 0;
    }
}
