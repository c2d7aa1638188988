using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;

namespace RedDrive
{
    /// <summary>
    /// The saved connections, for the root folder to list.
    /// </summary>
    public class SiteCollection : List<Site>
    {
        public static SiteCollection Instance { get; private set; } = new SiteCollection();

        /// <summary>
        /// Reloads the connections from the files in the sites data folder.
        /// </summary>
        public static void Refresh()
        {
            SiteCollection sites = new SiteCollection();
            XmlSerializer serializer = new XmlSerializer(typeof(Site));
            foreach (FileInfo file in Util.GetSitesDataDir().GetFiles("*.xml"))
            {
                using (Stream stream = file.OpenRead())
                {
                    sites.Add((Site)serializer.Deserialize(stream));
                }
            }
            Instance = sites;
        }
    }
}
