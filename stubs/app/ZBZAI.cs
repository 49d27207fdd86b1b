// Stand-in for the ZBZAI program, which setup installs and Core.Launch starts: it only notes in
// its working folder that it was started.
using System;
using System.IO;

static class Program
{
    static void Main()
    {
        File.AppendAllText("started.txt", "ZBZAI started " + DateTime.Now.ToString("s") + Environment.NewLine);
    }
}
