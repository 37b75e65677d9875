/*
 * Reads disk information from WMI by walking each physical disk, then its partitions, then the
 * logical disks on each partition. Each logical disk found this way yields one object that joins
 * the physical disk's properties with the logical disk's own. GetDrives does the walk with nested
 * "associators of" queries, and GetDrive runs the same full walk and then filters the result.
 * Setters are private and only GetDrives fills them, so every instance is a snapshot taken at
 * query time. A logical disk that is not reached through a Win32_DiskDrive partition never appears
 * in the list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Management;

namespace Brabenia.TimeCard.Installer.Sys {
/// <summary>
///   Class for generating a more detailed information object for a logical drive.
/// </summary>
public class SmarterDriveInfo {

    #region Physical Drive Properties
    public string PhysicalName { 
        get; 
        private set; 
    }

    public string DiskName { 
        get; 
        private set;
    }

    public string DiskModel { 
        get; 
        private set;
    }

    public string DiskInterface { 
        get; 
        private set;
    }

    public ushort[] Capabilities { 
        get; 
        private set;
    }

    public bool MediaLoaded { 
        get; 
        private set;
    }

    public string MediaType { 
        get; 
        private set;
    }

    /// <summary>
    /// Set from the disk's Signature value; Convert.ToUInt32 turns a missing value into 0.
    /// </summary>
    public uint MediaSignature { 
        get; 
        private set;
    }

    public string MediaStatus { 
        get; 
        private set;
    }
    #endregion

    #region Logical Drive Properties

    public string DriveName { 
        get; 
        private set;
    }

    public string DriveId { 
        get; 
        private set;
    }

    public bool DriveCompressed { 
        get; 
        private set;
    }

    /// <summary>
    /// Raw numeric drive type code, copied from WMI unchanged.
    /// </summary>
    public uint DriveType { 
        get; 
        private set;
    }

    public string FileSystem { 
        get; 
        private set;
    }

    public ulong FreeSpace { 
        get; 
        private set;
    }

    public ulong TotalSpace { 
        get; 
        private set;
    }

    /// <summary>
    /// Numeric media type of the logical disk, separate from the string MediaType taken from the
    /// physical disk.
    /// </summary>
    public uint DriveMediaType { 
        get; 
        private set;
    }

    public string VolumeName { 
        get; 
        private set;
    }

    public string VolumeSerial { 
        get; 
        private set;
    }
    #endregion

    #region Drive Info

    /// <summary>
    /// Get a listing of information for all available logical drives.
    /// </summary>
    /// <returns>Returns a list of SmarterDriveInfo objects that represent each drive.</returns>
    public static List<SmarterDriveInfo> GetDrives() {
        // Create a list that will hold our information for each drive
        List<SmarterDriveInfo> driveInformation = new List<SmarterDriveInfo>();
        // Top-level query; a disk with no partitions or no volumes contributes nothing to the
        // result.
        ManagementObjectSearcher search = new ManagementObjectSearcher("select * from Win32_DiskDrive");

        // Get all physical drives
        foreach (ManagementObject drive in search.Get()) {
            // The doubled braces in the format string come out as literal braces, so the object
            // path is wrapped as {Win32_DiskDrive.DeviceID="..."} in the WQL associators query.
            ManagementObjectSearcher partitionSearch =
                new ManagementObjectSearcher(string.Format("associators of {{{0}}} where AssocClass = Win32_DiskDriveToDiskPartition", drive.Path.RelativePath));

            // Get all paritions for each physical drive.
            foreach (ManagementObject partition in partitionSearch.Get()) {
                // Same association step one level down, from a partition to its logical disks.
                ManagementObjectSearcher logicalSearch =
                    new ManagementObjectSearcher(string.Format("associators of {{{0}}} where AssocClass = Win32_LogicalDiskToPartition", partition.Path.RelativePath));

                // Get all logical drives for each partition
                foreach (ManagementObject logical in logicalSearch.Get()) {

                    // One object per logical disk, so a disk carrying two volumes produces two
                    // entries with identical physical properties.
                    SmarterDriveInfo information = new SmarterDriveInfo();

                    #region Populate physical drive properties
                    // Populate physical drive properties
                    information.PhysicalName = Convert.ToString(drive.Properties["Name"].Value);
                    // Convert.ToString of a null WMI value gives an empty string, not null, for
                    // this and every other string property.
                    information.DiskName = Convert.ToString(drive.Properties["Caption"].Value);
                    information.DiskModel = Convert.ToString(drive.Properties["Model"].Value);
                    information.DiskInterface = Convert.ToString(drive.Properties["InterfaceType"].Value);
                    // A direct cast, unlike the Convert calls: a null value leaves Capabilities
                    // null, and a value of another type throws InvalidCastException.
                    information.Capabilities = (ushort[])drive.Properties["Capabilities"].Value;
                    // Convert.ToBoolean(null) is false, so an absent value reads as no media
                    // loaded.
                    information.MediaLoaded = Convert.ToBoolean(drive.Properties["MediaLoaded"].Value);
                    information.MediaType = Convert.ToString(drive.Properties["MediaType"].Value);
                    information.MediaSignature = Convert.ToUInt32(drive.Properties["Signature"].Value);
                    information.MediaStatus = Convert.ToString(drive.Properties["Status"].Value);
                    #endregion

                    #region Populate logical drive properties
                    // Populate logical drive properties
                    information.DriveName = Convert.ToString(logical.Properties["Name"].Value);
                    information.DriveId = Convert.ToString(logical.Properties["DeviceId"].Value);
                    information.DriveCompressed = Convert.ToBoolean(logical.Properties["Compressed"].Value);
                    information.DriveType = Convert.ToUInt32(logical.Properties["DriveType"].Value);
                    information.FileSystem = Convert.ToString(logical.Properties["FileSystem"].Value);
                    // Byte counts; a volume that reports no size, such as an empty removable
                    // drive, gets 0 for both FreeSpace and TotalSpace.
                    information.FreeSpace = Convert.ToUInt64(logical.Properties["FreeSpace"].Value);
                    information.TotalSpace = Convert.ToUInt64(logical.Properties["Size"].Value);
                    information.DriveMediaType = Convert.ToUInt32(logical.Properties["MediaType"].Value);
                    information.VolumeName = Convert.ToString(logical.Properties["VolumeName"].Value);
                    information.VolumeSerial = Convert.ToString(logical.Properties["VolumeSerialNumber"].Value);
                    #endregion

                    driveInformation.Add(information);
                }
            }
        }
        // Returns an empty list, never null, when WMI finds nothing.
        return driveInformation;
    }

    /// <summary>
    /// Get information for a single drive.
    /// </summary>
    /// <param name="des">The DriveName by which to identify a drive.</param>
    public static SmarterDriveInfo GetDrive(String des) {
        // Repeats the whole WMI walk on every call and compares names with case-sensitive ordinal
        // equality, so "C:" matches but "c:" does not. Returns null when nothing matches.
        return GetDrives().FirstOrDefault(x => x.DriveName == des);
    }

    #endregion
}
}
