/*
 * Lists the command codes, each pinned to an explicit integer from 1 to 6.
 */
namespace Net.Common
{
    public enum Cmd
    {
        KeepLive = 1,
        Echo  = 2,
        Login = 3,
        GatherConfig = 4,
        Reg = 5,
        ReportUrl = 6
    }
}
