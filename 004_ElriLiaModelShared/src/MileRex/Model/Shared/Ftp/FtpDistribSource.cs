using System;
using MileRex.Model.Shared.Enums;

namespace MileRex.Model.Shared.Ftp
{
    /// <summary>
    /// Where a distribution lies on an FTP server: "ftp://host:port/folder", with its login.
    /// </summary>
    public class FtpDistribSource
    {
        public FtpDistribSource(string path, string login, string password)
        {
            Path = path;
            Login = login;
            Password = password;
        }

        public string Path { get; set; }

        public string Login { get; }

        public string Password { get; }
    }

    /// <summary>
    /// A distribution source named by the server path of the vendor's distributions.
    /// </summary>
    public class FtpDistribSourceExtended : FtpDistribSource
    {
        public FtpDistribSourceExtended(string path, string login, string password) : base(path, login, password)
        {
        }
    }

    public class RemoteFtpClientProducer
    {
        public static RemoteFtpClientProducer Default { get; } = new RemoteFtpClientProducer();

        public FtpDistribNavigator BuildDistribFtpNavigator(FtpDistribSource source, OSRouteMode oSRouteMode) =>
            new FtpDistribNavigator(HostDistribSource.BuildFromSource(source, oSRouteMode));
    }

    /// <summary>
    /// The server, port and folder of a distribution source. With the OS route on, the folder of the
    /// running system ("windows" or "linux") under the source's folder is used.
    /// </summary>
    public class HostDistribSource
    {
        public string Host { get; private set; }

        public int Port { get; private set; }

        /// <summary>The distribution's folder on the server.</summary>
        public string Source { get; private set; }

        public string Login { get; private set; }

        public string Password { get; private set; }

        public static HostDistribSource BuildFromSource(FtpDistribSource source, OSRouteMode oSRouteMode)
        {
            var uri = new Uri(source.Path);
            var folder = uri.AbsolutePath.TrimEnd('/');
            if (oSRouteMode == OSRouteMode.OSRouteModeOn)
                folder += OperatingSystem.IsWindows() ? "/windows" : "/linux";
            return new HostDistribSource
            {
                Host = uri.Host,
                Port = uri.IsDefaultPort ? 21 : uri.Port,
                Source = folder.Length == 0 ? "/" : folder,
                Login = string.IsNullOrEmpty(source.Login) ? "anonymous" : source.Login,
                Password = source.Password ?? string.Empty
            };
        }
    }
}
