namespace Flutter.Play
{
    /// <summary>The start: does Unity's part, runs the game's scenes and reads typed commands.</summary>
    public static class Program
    {
        public static int Main(string[] args)
        {
            System.Console.WriteLine("Flutter: no scene yet");
            return 0;
        }
    }
}
