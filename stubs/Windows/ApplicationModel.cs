// Stand-in for the UWP Windows.ApplicationModel API: a desktop build has no package identity, so
// Package.Current throws, as it does for an unpackaged process.
using System;

namespace Windows.ApplicationModel
{
    public struct PackageVersion
    {
        public ushort Major;
        public ushort Minor;
        public ushort Build;
        public ushort Revision;
    }

    public sealed class PackageId
    {
        public PackageVersion Version { get; }
    }

    public sealed class Package
    {
        private Package()
        {
        }

        public static Package Current => throw new InvalidOperationException("The process has no package identity.");

        public PackageId Id { get; }
    }
}
