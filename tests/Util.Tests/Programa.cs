using System;

namespace Util.Tests
{
    internal static class Programa
    {
        static int Main(string[] args)
        {
            return 0;
        }
    }
}
