/*
 * Abstract device base whose constructor hands the application, database record and channel to
 * Device unchanged.
 */
using Brabenia.TimeCard.EntityFramework;
using SeltaVia.Connection;

namespace SeltaVia
{
    public abstract class BrabeniaDevice : Device
    {
        #region Ctors
        public BrabeniaDevice(IDeviceApplication app, DeviceType type, DeviceChannel connection, Brabenia.TimeCard.EntityFramework.tblDEVICE dbo)
                : base(app, dbo, connection)
        {
        }
        #endregion

    }
}
