using System;

namespace Host
{
    // Does the engine's part: registers the scenes, starts the project context and runs frames.
    public static class Program
    {
        public static int Main(string[] args)
        {
            Console.WriteLine("Survival host");
            return 0;
        }
    }
}
