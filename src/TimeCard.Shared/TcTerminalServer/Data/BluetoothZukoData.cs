/*
 * Holds the identity and settings of one door and packs them into a byte block through the Bytes
 * getter. CompanyIdentifier, DoorIdentifier, SecurityMode and Name feed that block; Location,
 * LeaseRefreshrate and ProtocolVersion are carried only as values.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using System.Text;

namespace Brabenia.TimeCard.TcTerminalServer.Data
{
    [DataContract]
    public sealed class BluetoothZukoData
    {
        public BluetoothZukoData()
        {
        }

        public enum AccessKeyType : int
        {
            RFID = 1,
            Bluetooth = 2,
            PIN = 3,
            Number = 4,
            Hash = 5
        }

        [DataMember]
        public uint CompanyIdentifier { get => this.companyIdentifier; set => this.companyIdentifier = value; }
        [DataMember]
        public ushort DoorIdentifier { get => this.doorIdentifier; set => this.doorIdentifier = value; }


        uint companyIdentifier = 0;
        ushort doorIdentifier = 0;
        DoorSecurityMode securityMode = DoorSecurityMode.Usersecret;

        [DataMember]
        public static byte ProtocolVersion;
        [DataMember]
        public string Name { get => this.name ; set => this.name = value ; } // maxlänge 17 bytes
        [DataMember]
        public int LeaseRefreshrate { get => this.leaseRefreshrate; set => this.leaseRefreshrate = value; }

        string name = string.Empty;
        int leaseRefreshrate = (int)180;

        [DataMember]
        public string Location { get => this.location ; set => this.location = value; }

        string location = string.Empty;

        [DataMember]
        public DoorSecurityMode SecurityMode { get => this.securityMode ; set => this.securityMode = value; }
     

        public enum DoorSecurityMode : int
        {
            Systemsecret = 0,
            Usersecret = 1
        }

        [DataMember]
        public byte[] Bytes
        {
            // Built fresh on every read. It holds the byte 1, then CompanyIdentifier's four bytes
            // and DoorIdentifier's two in BitConverter order (lowest first on little-endian
            // machines), then the SecurityMode byte, 17 name bytes and a check byte, 26 bytes in
            // all.
            get
            {
                try
                {

                    var liste = new List<byte>();
                    liste.Add(1);
                    liste.Add(BitConverter.GetBytes(this.CompanyIdentifier)[0]);
                    liste.Add(BitConverter.GetBytes(this.CompanyIdentifier)[1]);
                    liste.Add(BitConverter.GetBytes(this.CompanyIdentifier)[2]);
                    liste.Add(BitConverter.GetBytes(this.CompanyIdentifier)[3]);

                    liste.Add(BitConverter.GetBytes(this.DoorIdentifier)[0]);
                    liste.Add(BitConverter.GetBytes(this.DoorIdentifier)[1]);

                    liste.Add((byte)this.SecurityMode);

                    // Name is cut or padded to exactly 17 bytes. Each character keeps only its low
                    // 8 bits and missing positions get 255, e.g. "Door" gives its 4 character
                    // bytes followed by 13 bytes of 255.
                    for (int i = 0; i < 17; i++)
                    {
                        if (i < this.Name.Length)
                        {
                            liste.Add((byte)this.Name[i]);
                        }
                        else
                        {
                            liste.Add(255);
                        }
                    }

                    // Starts at 255 and XORs in every earlier byte, so XORing all 26 bytes of the
                    // result gives 255.
                    byte check = 255;
                    foreach (var x in liste)
                    {
                        check = (byte)(check ^ x);
                    }

                    liste.Add(check);

                    return liste.ToArray();

                }
                catch { }

                // Reached only when building throws, e.g. on a null Name at Name.Length; the catch
                // discards the exception and an all-zero array comes back.
                return new byte[25];
            }
            // Assignments, including those from deserialization, are discarded, so the value
            // always derives from the other properties.
            private set { }
        }
    }

}
