namespace wpe.access.report
{
    /// <summary>
    /// Znacznik daty i czasu
    /// </summary>
	public class Timestamp
	{
        /// <summary>
        /// Identyfikator znacznika czasu - Data i czas dostarczone przez serwer znakowania (yyyy-MM-ddTHH:mm:ss)
        /// </summary>
        /// <value></value>
		public string tsId { get; set; }
		public string timestamp { get; set; }
        /// <summary>
        /// Qualification punktu czasowego TSA
        /// </summary>
        /// <value></value>
		public string qualification { get; set; }
        
        public override string ToString()
        {
            // tsId is not printed.
            return "\t\tTimestamp : " + timestamp + 
                "\n\t\tQualification : " + qualification;
        }

    }
}
