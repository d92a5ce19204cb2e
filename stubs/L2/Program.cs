// Stand-in for the game client system/L2.exe, a host program that is not rebuilt here.
// It only shows that it was started: it writes L2-started.txt in its working folder,
// holding the arguments it got, and exits.
using System;
using System.IO;

namespace L2
{
    internal static class Program
    {
        private static void Main(string[] args)
        {
            File.WriteAllText(Path.Combine(Environment.CurrentDirectory, "L2-started.txt"), string.Join(" ", args) + Environment.NewLine);
        }
    }
}
