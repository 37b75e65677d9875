/*
 * Wraps a single Version string, with no parsing or comparison logic.
 */
using System;
using System.IO.Compression;

namespace eAU_Manager.Models
{
    public class VersionView
    {
        public string Version { get; set; }  
    }
}
