using System;

namespace Ixrono.MvvmcrossEx.Plugins
{
    public interface IDeviceInfoPlugin
    {
        /// <summary>
        /// current unique device identifier
        /// </summary>
        string DeviceId { get; }

        /// <summary>
        /// OS Version Number currently running
        /// </summary>
        string OSVersion { get; }

        /// <summary>
        /// returns the current system language used by the user
        /// </summary>
        string Language { get; }

        /// <summary>
        /// Unlike the other members here, this reports hardware capability rather than identity or
        /// locale.
        /// </summary>
        bool HasCamera { get; }

    }
}
