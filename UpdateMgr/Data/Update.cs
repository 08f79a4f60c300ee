/*
 * Data record for one update: Author through FileSize describe the package, while
 * InstalledDateTime and Status are filled in by the download and install steps.
 */
using Infrastructure;
using System;
using System.Collections.Generic;
using UpdateMgr.Enums;

namespace UpdateMgr.Data
{
    public class Update
    {
        public string Author { get; set; }
        public string Component { get; set; }
        public string Version { get; set; }
        public Urgency UpdateUrgency { get; set; }
        public DateTime FileDateTime { get; set; }
        public string Sha1 { get; set; }
        public string Name { get; set; }
        public string FileName { get; set; }
        public string FileSize { get; set; }

        //Installed List Properties
        public DateTime InstalledDateTime { get; set; }
        public string Status { get; set; }
    }
}
