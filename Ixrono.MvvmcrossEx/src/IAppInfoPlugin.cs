/*
 * App version string plus a Platform value; Unknown is the enum's default (zero) member.
 */
namespace Ixrono.MvvmcrossEx.Plugins
{
    public enum Platform
    {
        Unknown,
        IOS,
        Android,
        Windows,
    }

    public interface IAppInfoPlugin
    {
        string AppVersion { get; }
        Platform Platform { get; }
    }
}
