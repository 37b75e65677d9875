using Brabenia.TimeCard.EntityFramework;
using System;
using SeltaVia.Connection;

namespace SeltaVia
{
    /// <summary>
    /// Base for Terminal 3 style devices; the type, channel and record are passed on unchanged to
    /// BrabeniaDevice.
    /// </summary>
    public abstract class Terminal3Based : BrabeniaDevice
    {
        #region Ctors

        /// <summary>
        /// Initialisiert ein Objekt des Typs <see cref="Terminal3Based"/>-Klasse.
        /// </summary>
        /// <param name="Type"></param>
        /// <param name="Connection"></param>
        public Terminal3Based(IDeviceApplication app, DeviceType Type, DeviceChannel Connection, tblDEVICE dbo)
            : base(app, Type, Connection, dbo)
        {
        }
        #endregion
    }
}
