/*
 * Prints text prefixed with the caller's file name, member and line, which the caller attributes
 * supply, e.g. "Main.cs_Run(12): text".
 */
using System;
using System.Runtime.CompilerServices;
using System.IO;

namespace Brirorex.Helpers
{
        public static class DebugTools
        {
        public static void ConsoleLog(string text,
            [CallerFilePath] string file = "", [CallerMemberName] string member = "", [CallerLineNumber] int line = 0)
        {
            Console.WriteLine("{0}_{1}({2}): {3}", Path.GetFileName(file), member, line, text);
        }
    }
}
