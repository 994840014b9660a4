namespace BELLAREN.Infrastructure.Queues
{
	/// <summary>
	/// Klasa reprezentująca statystyki kolejki.
	/// </summary>
	public class QueueStats
	{
        /// <summary>
        /// Obecna ilość w kolejce.
        /// </summary>
        public long Queued { get; set; }

        /// <summary>
        /// Obecna ilość procesowana.
        /// </summary>
        public long Working { get; set; }

        /// <summary>
        /// Obecna ilość w Deadletter.
        /// </summary>
        public long Deadletter { get; set; }

        /// <summary>
        /// Ilość dodanych od startu systemu.
        /// </summary>
        public long Enqueued { get; set; }

        /// <summary>
        /// Ilość odkolejkowana od startu systemu.
        /// </summary>
        public long Dequeued { get; set; }

        /// <summary>
        /// Ilość zakończonych od startu systemu.
        /// </summary>
        public long Completed { get; set; }

		/// <summary>
		/// Ilość przerwanych i oddanych do kolejki od startu systemu.
		/// </summary>
		public long Abandoned { get; set; }

		/// <summary>
		/// Ilość błędów od startu systemu.
		/// </summary>
		public long Errors { get; set; }

		/// <summary>
		/// Ilość timeoutów od startu systemu.
		/// </summary>
		public long Timeouts { get; set; }
	}

}
