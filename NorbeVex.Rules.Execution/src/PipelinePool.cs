using NorbeVex.Rules.Utils;

namespace NorbeVex.Rules.Execution
{
	/// <summary>
	/// Provides a pool of Pipelines available for execution
	/// This is supposed to be list of available nodes and not necessarily a pool (no strict upper limit of the available );
	/// </summary>
	public class PipelinePool
	{
		#region Variables
		RuleSandbox Sandbox;

		int count;
		
		#endregion
		#region Properties
		/// <summary>
		/// Gets or sets the capacity of the pipeline pool
		/// </summary>
		public int Capacity
		{
			// Setting the capacity clears and repopulates the pool, though both steps do nothing
			// and capacity does not limit anything.
			get
			{
				return this.count;
			}
			set
			{
				this.count = value;
				this.Clear();
				this.PopulateItems();
			}
		}

		/// <summary>
		/// Gets or sets the pipeline type to use
		/// </summary>
		public PipelineType PipelineToUse
		{
			get;
			set;
		}
		#endregion
		#region Constructors
		/// <summary>
		/// Initializes a new instance of PipelinePool for specified PipelineType
		/// </summary>
		/// <param name="pt">PipelineType</param>
		public PipelinePool(PipelineType pt,RuleSandbox sb):this(pt,30,sb)
		{
			
		}
		/// <summary>
		/// Initializes a new instance of PipelinePool for specified PipelineType
		/// </summary>
		/// <param name="pt">PipelineType</param>
		/// <param name="capacity">Pool capacity</param>
		public PipelinePool(PipelineType pt,int capacity,RuleSandbox sb) {
			this.Capacity = capacity;
			this.PipelineToUse = pt;
			this.Sandbox = sb;
		}
		#endregion

        #region Pipeline

        /// <summary>
        /// Gets the free pipeline available
        /// </summary>
        public IPipeline FreePipeline
        {
            get
            {
				// Every read returns a new pipeline; nothing is pooled or reused.
				return this.CreateNew();
            }
        }

		#endregion

		void PopulateItems() {

		}
        #region Private Methods

        /// <summary>
        /// creates a new pipeline
        /// </summary>
		private IPipeline CreateNew() {
            IPipeline ppl = null;
			switch(this.PipelineToUse) {
                case PipelineType.WF: ppl = new WFPipeline(); break;
                // Any type other than WF gets a native pipeline.
                default: ppl = new NativePipeline(); break;
			}
			return ppl;
		}

        
		/// <summary>
		/// clears the pipelines
		/// </summary>
		void Clear() {

		}
        #endregion
	}
}
