// Stand-in for the game client (Solvolia.exe): it writes the arguments it was started with to
// Solvolia.args in its own folder, and exits.
using System;
using System.IO;

namespace Solvolia
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            string file = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Solvolia.args");
            File.WriteAllText(file, string.Join(" ", args));
        }
    }
}
