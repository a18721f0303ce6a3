// Stand-in for the maker's Dus assembly (Ixvera.Proglibs.Dus): a fatal error stops the caller with an exception.
using System;
using System.Runtime.ExceptionServices;

namespace Ixvera.Proglibs.Dus
{
    public static class Dus
    {
        public static void Fatal(string message)
        {
            throw new Exception(message);
        }

        public static void Assert(bool condition, string message)
        {
            if (!condition) Fatal(message);
        }

        public static void FatalException(Exception e)
        {
            Console.Error.WriteLine(e.Message);
            ExceptionDispatchInfo.Throw(e);
        }
    }
}
