using System;

namespace Player
{
    // Starts the scene, then plays the commands read from standard input, one a line.
    public static class Program
    {
        public static int Main()
        {
            Session.Start();
            string line;
            while ((line = Console.In.ReadLine()) != null)
            {
                line = line.Trim();
                if (line.Length == 0 || line.StartsWith("#"))
                    continue;
                string result = Session.Run(line);
                if (!string.IsNullOrEmpty(result))
                    Console.Out.WriteLine(result);
            }
            Console.Out.Flush();
            return 0;
        }
    }
}
