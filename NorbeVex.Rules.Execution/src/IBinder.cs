namespace NorbeVex.Rules.Execution
{
    /// <summary>
    /// Binder that runs around the activities of a pipeline
    /// </summary>
    public interface IBinder
    {
        /// <summary>
        /// Control and BeforeAfter decide when the binder runs around the control activity.
        /// </summary>
        BinderMode Mode { get; set; }

        void Load(IPipeline pipeline, LoadingContext context);
        void Execute(IPipeline pipeline, ExecutionContext context);
    }
}
