// Stand-in for the Windows Runtime (see README.md): the installed app and the device. The app's
// folder, its local-state folder and the device's operating system come from the settings below;
// the package identity comes from the <Identity> of the app's AppxManifest.xml.
using System;
using System.Buffers.Binary;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Xml.Linq;
using Windows.ApplicationModel;
using Windows.Storage;

namespace Windows.ApplicationModel
{
    internal static class HostSettings
    {
        internal static string InstalledLocation
        {
            get { return Path.GetFullPath(Environment.GetEnvironmentVariable("WINRT_STUB_INSTALLED_LOCATION") ?? "."); }
        }

        internal static string LocalState
        {
            get
            {
                return Environment.GetEnvironmentVariable("WINRT_STUB_LOCAL_STATE") ?? Path.Combine(
                    Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Packages",
                    Package.Current.Id.FamilyName, "LocalState");
            }
        }

        internal static string OperatingSystem
        {
            get { return Environment.GetEnvironmentVariable("WINRT_STUB_OPERATING_SYSTEM") ?? "WINDOWS"; }
        }
    }

    public sealed class Package
    {
        private Package()
        {
        }

        public static Package Current
        {
            get { return new Package(); }
        }

        public StorageFolder InstalledLocation
        {
            get { return new StorageFolder(HostSettings.InstalledLocation); }
        }

        public PackageId Id
        {
            get
            {
                // Parsed from AppxManifest.xml on every access, and a missing file or Identity
                // element throws, whereas Windows reads the identity of the installed package.
                XElement identity = XDocument.Load(Path.Combine(HostSettings.InstalledLocation, "AppxManifest.xml"))
                    .Descendants().First(element => element.Name.LocalName == "Identity");
                return new PackageId((string)identity.Attribute("Name"), (string)identity.Attribute("Publisher"),
                    Version.Parse((string)identity.Attribute("Version")));
            }
        }
    }

    public sealed class PackageId
    {
        private const string PUBLISHER_ID_ALPHABET = "0123456789abcdefghjkmnpqrstvwxyz";

        internal PackageId(string name, string publisher, Version version)
        {
            Version = new PackageVersion
            {
                Major = (ushort)version.Major,
                Minor = (ushort)version.Minor,
                Build = (ushort)Math.Max(version.Build, 0),
                Revision = (ushort)Math.Max(version.Revision, 0)
            };
            FamilyName = name + "_" + publisherId(publisher);
        }

        public PackageVersion Version { get; }

        public string FamilyName { get; }

        // The publisher id: the first 64 bits of the SHA-256 of the UTF-16 publisher name, five bits
        // a character, the last character padded with a zero bit.
        private static string publisherId(string publisher)
        {
            ulong bits = BinaryPrimitives.ReadUInt64BigEndian(SHA256.HashData(Encoding.Unicode.GetBytes(publisher)));
            StringBuilder id = new StringBuilder();
            for (int shift = 59; shift > -5; shift -= 5)
            {
                id.Append(PUBLISHER_ID_ALPHABET[(int)((shift >= 0 ? bits >> shift : bits << -shift) & 31)]);
            }
            return id.ToString();
        }
    }

    public struct PackageVersion
    {
        public ushort Major;
        public ushort Minor;
        public ushort Build;
        public ushort Revision;
    }
}

namespace Windows.Security.ExchangeActiveSyncProvisioning
{
    public sealed class EasClientDeviceInformation
    {
        public string OperatingSystem
        {
            // Here this is a host setting that defaults to WINDOWS, whereas Windows reports the
            // running device's own operating system.
            get { return HostSettings.OperatingSystem; }
        }
    }
}
