namespace RedDrive
{
    /// <summary>
    /// One saved FTP connection.
    /// </summary>
    public class Site
    {
        public string Name { get; set; }
        public string Host { get; set; }
        /// <summary>
        /// 21 is the standard FTP control port.
        /// </summary>
        public int Port { get; set; } = 21;
        public string UserName { get; set; }
        /// <summary>
        /// XmlSerializer needs these public setters and the parameterless constructor.
        /// </summary>
        public string Password { get; set; }
    }
}
