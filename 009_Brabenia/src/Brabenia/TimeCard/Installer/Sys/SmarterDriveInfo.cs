/*
 * Collects disk, partition and volume data through WMI and joins it into flat records. GetDrives
 * walks from each physical disk to its partitions and from each partition to its logical disks,
 * creating one record per disk and logical disk pair. Disk fields are therefore repeated in every
 * record for a disk with several volumes. A disk with no partitions, or a partition with no
 * logical disk, produces no record. GetDrive runs the full enumeration again and picks one volume
 * by name.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Management;

namespace Brabenia.TimeCard.Installer.Sys {
    public class SmarterDriveInfo {
        public string PhysicalName { get; private set; }
        public string DiskName { get; private set; }
        public string DiskModel { get; private set; }
        public string DiskInterface { get; private set; }
        /// <summary>
        /// Null when the WMI value is missing or is not a UInt16 array, because it is read with
        /// "as" instead of Convert.
        /// </summary>
        public UInt16[] Capabilities { get; private set; }
        public bool MediaLoaded { get; private set; }
        public string MediaType { get; private set; }
        public UInt32 MediaSignature { get; private set; }
        public string MediaStatus { get; private set; }
        public string DriveName { get; private set; }
        public string DriveId { get; private set; }
        public bool DriveCompressed { get; private set; }
        public UInt32 DriveType { get; private set; }
        public string FileSystem { get; private set; }
        /// <summary>
        /// Free space and total size are in bytes, as WMI reports them for logical disks.
        /// </summary>
        public UInt64 FreeSpace { get; private set; }
        public UInt64 TotalSpace { get; private set; }
        public UInt32 DriveMediaType { get; private set; }
        public string VolumeName { get; private set; }
        public string VolumeSerial { get; private set; }

        public static List<SmarterDriveInfo> GetDrives() {
            List<SmarterDriveInfo> drives = new List<SmarterDriveInfo>();
            ManagementObjectSearcher moSearch1 = new ManagementObjectSearcher("select * from Win32_DiskDrive");

            foreach (ManagementObject mo1 in moSearch1.Get())
            {
                string deviceId = mo1.Properties["DeviceId"].Value as string;
                // The doubled braces in the format string produce literal braces. For example, a
                // relative path P becomes "associators of {P} where AssocClass =
                // Win32_DiskDriveToDiskPartition".
                ManagementObjectSearcher moSearch2 = new ManagementObjectSearcher(string.Format("associators of {{{0}}} where AssocClass = Win32_DiskDriveToDiskPartition", mo1.Path.RelativePath));

                foreach (ManagementObject mo2 in moSearch2.Get())
                {
                    ManagementObjectSearcher moSearch3 = new ManagementObjectSearcher(string.Format("associators of {{{0}}} where AssocClass = Win32_LogicalDiskToPartition", mo2.Path.RelativePath));

                    foreach (ManagementObject mo3 in moSearch3.Get())
                    {
                        // Convert turns missing (null) WMI values into empty strings, 0 or false
                        // instead of throwing, so absent properties still yield a record.
                        SmarterDriveInfo info = new SmarterDriveInfo {
                            // Disk drive information
                            PhysicalName = Convert.ToString(mo1.Properties["Name"].Value),
                            DiskName = Convert.ToString(mo1.Properties["Caption"].Value),
                            DiskModel = Convert.ToString(mo1.Properties["Model"].Value),
                            DiskInterface = Convert.ToString(mo1.Properties["InterfaceType"].Value),
                            Capabilities = mo1.Properties["Capabilities"].Value as UInt16[],
                            MediaLoaded = Convert.ToBoolean(mo1.Properties["MediaLoaded"].Value),
                            MediaType = Convert.ToString(mo1.Properties["MediaType"].Value),
                            MediaSignature = Convert.ToUInt32(mo1.Properties["Signature"].Value),
                            MediaStatus = Convert.ToString(mo1.Properties["Status"].Value),

                            // Drive partition and volume information
                            DriveName = Convert.ToString(mo3.Properties["Name"].Value),
                            DriveId = Convert.ToString(mo3.Properties["DeviceId"].Value),
                            DriveCompressed = Convert.ToBoolean(mo3.Properties["Compressed"].Value),
                            DriveType = Convert.ToUInt32(mo3.Properties["DriveType"].Value),
                            FileSystem = Convert.ToString(mo3.Properties["FileSystem"].Value),
                            FreeSpace = Convert.ToUInt64(mo3.Properties["FreeSpace"].Value),
                            TotalSpace = Convert.ToUInt64(mo3.Properties["Size"].Value),
                            DriveMediaType = Convert.ToUInt32(mo3.Properties["MediaType"].Value),
                            VolumeName = Convert.ToString(mo3.Properties["VolumeName"].Value),
                            VolumeSerial = Convert.ToString(mo3.Properties["VolumeSerialNumber"].Value)
                        };

                        drives.Add(info);
                    }
                }
            }

            return drives;
        }

        /// <summary>
        /// Compares des with the logical disk name, such as "C:", and returns the first match or
        /// null. Each call re-queries WMI for every drive.
        /// </summary>
        public static SmarterDriveInfo GetDrive(string des) {
            return GetDrives().FirstOrDefault(x => x.DriveName == des);
        }
    }
}
