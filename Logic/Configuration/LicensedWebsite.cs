namespace Lantevan.Lss.Logic.Configuration
{
    /// <summary>
    /// Сайт из лицензии.
    /// </summary>
    public sealed class LicensedWebsite
    {
        public LicensedWebsite(string domain, bool allowBypass)
        {
            Domain = domain;
            AllowBypass = allowBypass;
        }

        public string Domain { get; private set; }

        /// <summary>
        /// Разрешено ли выполнять операции без окон подтверждения.
        /// </summary>
        public bool AllowBypass { get; private set; }
    }
}
