/*
 * Stores a PrintHarnessList as a plain XML file. New picks a fresh path in a folder and keeps the
 * list in memory until Save writes it, while Load reads an existing file back into a new Storage.
 * Save and Load share one XmlSerializer, so the file's format is set by the public read-write
 * properties of PrintHarnessList and ViewInfo, which need their parameterless constructors to be
 * rebuilt.
 */
namespace Revit.PrintHarness.PHUtility
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Xml.Serialization;

    /// <summary>
    /// A print list kept as an XML file: written by the add-in, read by the controller.
    /// </summary>
    public class Storage
    {
        /// <summary>
        /// Built once and shared by every Storage, since constructing an XmlSerializer for a type
        /// is costly.
        /// </summary>
        private static readonly XmlSerializer Serializer = new XmlSerializer(typeof(PrintHarnessList));
        private readonly string m_xmlFilePath;
        /// <summary>
        /// Held by reference, so a later Save writes the list as it stands then, including changes
        /// made after New or Load.
        /// </summary>
        private readonly PrintHarnessList m_printHarnessList;

        public string XMLFilePath
        {
            get { return m_xmlFilePath; }
        }

        public PrintHarnessList PrintHarnessList
        {
            get { return m_printHarnessList; }
        }

        private Storage(string xmlFilePath, PrintHarnessList printHarnessList)
        {
            m_xmlFilePath = xmlFilePath;
            m_printHarnessList = printHarnessList;
        }

        /// <summary>
        /// A print list to be saved in the folder under a name of its own.
        /// </summary>
        public static Storage New(string folder, PrintHarnessList printHarnessList)
        {
            // The N format gives 32 hex digits without hyphens, so each call yields a distinct
            // name: PrintHarness_, then those digits, then .xml. Nothing is written until Save.
            return new Storage(Path.Combine(folder, "PrintHarness_" + Guid.NewGuid().ToString("N") + ".xml"), printHarnessList);
        }

        public static Storage Load(string xmlFilePath)
        {
            // A missing file throws FileNotFoundException, and XML that does not match
            // PrintHarnessList throws InvalidOperationException; both reach the caller, and the
            // stream is closed in either case.
            using (FileStream file = File.OpenRead(xmlFilePath))
            {
                return new Storage(xmlFilePath, (PrintHarnessList)Serializer.Deserialize(file));
            }
        }

        public void Save()
        {
            // File.Create overwrites an existing file but does not create the folder, so the
            // folder given to New must exist or DirectoryNotFoundException is thrown.
            using (FileStream file = File.Create(m_xmlFilePath))
            {
                Serializer.Serialize(file, m_printHarnessList);
            }
        }
    }

    /// <summary>
    /// What the controller needs to print: the host program and project, and the views in order.
    /// </summary>
    public class PrintHarnessList
    {
        public string Product { get; set; }
        /// <summary>
        /// The host program's path.
        /// </summary>
        public string FileVersion { get; set; }
        /// <summary>
        /// The project's path.
        /// </summary>
        public string RevitSourcePath { get; set; }
        public string ProjectInfoId { get; set; }
        public string VersionName { get; set; }
        public string VersionNumber { get; set; }
        public string VersionBuild { get; set; }
        /// <summary>
        /// Written in list order, whatever each entry's Order value is; Order is kept as a separate
        /// element of each entry.
        /// </summary>
        public List<ViewInfo> Views { get; set; }
        public int PrintPort { get; set; }

        /// <summary>
        /// XmlSerializer needs this parameterless constructor to rebuild the list on Load.
        /// </summary>
        public PrintHarnessList()
        {
        }

        public PrintHarnessList(string product, string fileVersion, string revitSourcePath, string projectInfoId,
            string versionName, string versionNumber, string versionBuild, List<ViewInfo> views, int printPort)
        {
            Product = product;
            FileVersion = fileVersion;
            RevitSourcePath = revitSourcePath;
            ProjectInfoId = projectInfoId;
            VersionName = versionName;
            VersionNumber = versionNumber;
            VersionBuild = versionBuild;
            Views = views;
            PrintPort = printPort;
        }
    }

    public class ViewInfo
    {
        public string Name { get; set; }
        public string ViewType { get; set; }
        public int Order { get; set; }
        public string UniqueId { get; set; }

        /// <summary>
        /// XmlSerializer needs this to rebuild each entry of Views.
        /// </summary>
        public ViewInfo()
        {
        }

        public ViewInfo(string name, string viewType, int order, string uniqueId)
        {
            Name = name;
            ViewType = viewType;
            Order = order;
            UniqueId = uniqueId;
        }
    }
}
