// Stand-in for Unity's player (not Unity itself): reads the commands from standard input.
using System;

public static class Program
{
    public static void Main()
    {
        Player.Start();
        Console.WriteLine(Player.Help);
        Console.Write(Player.Screen());
        string line;
        while ((line = Console.ReadLine()) != null)
        {
            bool running = Player.Execute(line);
            Console.Write(Player.Screen());
            if (!running) break;
        }
    }
}
