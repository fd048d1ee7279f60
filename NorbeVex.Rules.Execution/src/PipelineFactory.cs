namespace NorbeVex.Rules.Execution
{
	/// <summary>
	/// Factory type class to generate instances of IPipeline based on the type of implementation
	/// </summary>
	public class PipelineFactory
	{
		/// <summary>
		/// Set by callers; the factory itself creates nothing.
		/// </summary>
		public WorkingMemoryMode WorkingMemoryMode;

        #region Constructor

        /// <summary>
        /// Initializes a new instance of PipelineFactory class
        /// </summary>
        public PipelineFactory()
        {

        }

        #endregion
	}
}
