/*
 * Stand-in for the hidden-string tables the gatherers read their site names, addresses and selectors
 * from (sina, jianshu, babytree, ifengNew and the other gatherers built on them). The tables' data is
 * not part of the project: the init calls do nothing and every string getter throws
 * NotSupportedException naming the hidden string, so a run on such a site stops with that message, which the window writes to its log.
 */
using System;

namespace HACFBICJAOMMONPJGOIBDOPEDHMIHEANCGNB
{
    public static class IEIEKKBFKKPOFBMNNFBGDFHGJPNGJHKCBGBC
    {
        public static string DFFEINGGBMICLKBKKKBAPPAEMALEALFAKKIM(int n)
        {
            throw new NotSupportedException("Hidden string " + n + " is not part of the project.");
        }
    }
}

namespace KKBIPOAJBENCMGMGAPMIOICKGILENKAACHLA
{
    public static class AJDBCNELHNHDEBHPBMPOEAKEJLGFHKOOKAIP
    {
        public static void FDHMIMOPJIOPEHOKOJHDJHCBOJPACIAENONI()
        {
        }
    }
}

namespace Protection
{
    public static class StringTable
    {
        public static string Get(int n)
        {
            throw new NotSupportedException("Hidden string " + n + " is not part of the project.");
        }
    }

    public static class StringDecoder
    {
        public static string Decode(int n)
        {
            throw new NotSupportedException("Hidden string " + n + " is not part of the project.");
        }
    }

    public static class RuntimeInit
    {
        public static void Run()
        {
        }
    }

    public static class RuntimeGuard
    {
        public static void Initialize()
        {
        }
    }
}

namespace SiteGathers
{
    public static class StringTable
    {
        public static string Get(int n)
        {
            throw new NotSupportedException("Hidden string " + n + " is not part of the project.");
        }
    }
}

public static class DG_UiPath
{
    public static string CP(string strKey)
    {
        throw new NotSupportedException("Hidden string " + strKey + " is not part of the project.");
    }
}
