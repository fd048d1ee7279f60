// Stand-in for the Quartz 1.x API: jobs, job details with their data map, the execution context
// and the job listener the code implements.
namespace Quartz
{
    using System;
    using System.Collections.Generic;

    public interface IJob
    {
        void Execute(JobExecutionContext context);
    }

    public interface IJobListener
    {
        string Name { get; }

        void JobToBeExecuted(JobExecutionContext context);

        void JobExecutionVetoed(JobExecutionContext context);

        void JobWasExecuted(JobExecutionContext context, JobExecutionException jobException);
    }

    /// <summary>
    /// Values handed to each run of a job.
    /// </summary>
    [Serializable]
    public class JobDataMap : Dictionary<string, object>
    {
        public void Put(string key, object value)
        {
            this[key] = value;
        }

        public string GetString(string key)
        {
            object value;
            return TryGetValue(key, out value) ? (string)value : null;
        }
    }

    /// <summary>
    /// A job's name, group and type, the data map its runs get and the names of the (non-global)
    /// listeners told of its runs.
    /// </summary>
    [Serializable]
    public class JobDetail
    {
        private readonly List<string> jobListenerNames = new List<string>();

        public JobDetail(string name, string group, Type jobType, bool isVolatile, bool isDurable, bool requestsRecovery)
        {
            Name = name;
            Group = group;
            JobType = jobType;
            JobDataMap = new JobDataMap();
        }

        public string Name { get; private set; }

        public string Group { get; private set; }

        public Type JobType { get; private set; }

        public JobDataMap JobDataMap { get; private set; }

        internal IList<string> JobListenerNames
        {
            get { return jobListenerNames; }
        }

        public void AddJobListener(string name)
        {
            jobListenerNames.Add(name);
        }
    }

    /// <summary>
    /// What a job and its listeners see of one run.
    /// </summary>
    public class JobExecutionContext
    {
        internal JobExecutionContext(JobDetail jobDetail, DateTime fireTimeUtc)
        {
            JobDetail = jobDetail;
            FireTimeUtc = fireTimeUtc;
        }

        public JobDetail JobDetail { get; private set; }

        public DateTime? FireTimeUtc { get; private set; }

        public TimeSpan JobRunTime { get; internal set; }
    }

    [Serializable]
    public class SchedulerException : Exception
    {
        public SchedulerException(string message) : base(message)
        {
        }

        public SchedulerException(string message, Exception cause) : base(message, cause)
        {
        }
    }

    /// <summary>
    /// The failure of a run, handed to the listeners; the scheduler wraps any other exception a job
    /// throws in one. JobListenerError tells the listeners to record the run as failed.
    /// </summary>
    [Serializable]
    public class JobExecutionException : SchedulerException
    {
        public JobExecutionException(string message) : base(message)
        {
            JobListenerError = true;
        }

        public JobExecutionException(Exception cause) : base(cause.Message, cause)
        {
            JobListenerError = true;
        }

        public bool JobListenerError { get; set; }
    }
}
