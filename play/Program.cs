using System;

namespace Flutter.Play
{
    /// <summary>The start: does Unity's part, runs the game from EntryScene and reads typed commands.</summary>
    public static class Program
    {
        public static int Main(string[] args)
        {
            var game = new Game();
            game.Start();
            string line;
            while ((line = Console.ReadLine()) != null && game.Run(line))
            {
            }
            if (!game.Quit)
                game.Run("quit");
            return 0;
        }
    }
}
