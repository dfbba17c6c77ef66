namespace Calnonia.BL
{
    /// <summary>
    /// A language the publisher writes in; sequence is its language slot (1 the primary).
    /// </summary>
    public class PublisherLanguage : BusinessEntityBase
    {
        public string ISO2DigitCode { get; set; }
        public string ISO3DigitCode { get; set; }
        public int sequence { get; set; }
    }
}
