namespace FenveRo.Models
{
    /// <summary>
    /// Represents the progress details in the cloud system.
    /// </summary>
    public class CloudProgress
    {
        /// <summary>
        /// Gets or sets the total number of cuts in the project.
        /// </summary>
        public int cuts { get; set; }

        /// <summary>
        /// Gets or sets the number of cuts that have been marked for cutting.
        /// </summary>
        public int cuts_cut { get; set; }

        /// <summary>
        /// Gets or sets the number of cuts that have been completed.
        /// </summary>
        public int cuts_complete { get; set; }

        /// <summary>
        /// Gets or sets the total number of welds in the project.
        /// </summary>
        public int welds { get; set; }

        /// <summary>
        /// Gets or sets the number of welds that have been marked for cutting.
        /// </summary>
        public int welds_cut { get; set; }
    }
}
