// The host's part: starts the game and takes typed commands, also piped from a file.
using System;

namespace Play
{
    public static class Program
    {
        public static void Main()
        {
            Host.Start();
            Console.WriteLine("Started. Commands: show, tap NAME, wait SECONDS, answer TEXT, swipe left|right, wifi on|off, quit");
            string line;
            while ((line = Console.ReadLine()) != null)
            {
                Console.WriteLine("> " + line);
                if (!Host.Execute(line, Console.WriteLine)) break;
            }
        }
    }
}
