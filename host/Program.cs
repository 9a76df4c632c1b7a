// The game's start: `dotnet run --project host [-- SCENE]` loads scene 0 ("Map") or the named scene, then
// runs one typed command a line from standard input (see the README) and quits at the end of input.
using System;

namespace Host
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            var player = new Player();
            player.Start(args.Length > 0 ? args[0] : "0");
            string line;
            while ((line = Console.ReadLine()) != null) player.Run(line);
            player.Quit();
            return 0;
        }
    }
}
