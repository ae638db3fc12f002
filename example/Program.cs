// The example's host part: the start, running the input script named on the command line, or standard input.
using System;
using System.IO;

namespace Game.Example
{
    /// <summary>Starts the game's scene and feeds it an input script.</summary>
    public static class Program
    {
        public static void Main(string[] args)
        {
            var runner = new ScriptRunner(Console.Out);
            if (args.Length > 0)
            {
                runner.Run(File.ReadAllText(args[0]));
                return;
            }
            string line;
            while ((line = Console.In.ReadLine()) != null)
            {
                runner.Execute(line);
            }
        }
    }
}
