/*
 * Process entry point that passes the command-line arguments unchanged to
 * NntpApp.ProgramMacOS.Main.
 */
using System;

namespace NntpAppMacOS
{
    public static class ApplicationStart
    {
        [STAThread] public static void Main(string[] args)
        {
            NntpApp.ProgramMacOS.Main(args);
        }
    }
}
