// Stand-in of the agent's scheduler plugin (IScheduler); a stand-in, not the real scheduler: it
// keeps the jobs in memory and raises the agent event of a job's name when the job falls due.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Torritix.SupportAssist.Client.AgentContracts;
using Torritix.SupportAssist.Client.DomainModel;

namespace Agent
{
    /// <summary>
    /// Records the registered jobs with their next due time; a timer checks every 30 seconds and
    /// raises the agent event of each due job's name, then schedules the job again.
    /// </summary>
    public class StandInScheduler : IScheduler, IDisposable
    {
        private static readonly TimeSpan CheckInterval = TimeSpan.FromSeconds(30);
        private readonly StandInAgent _agent;
        private readonly Dictionary<string, SchedulerConfiguration> _jobs = new Dictionary<string, SchedulerConfiguration>();
        private readonly Dictionary<string, DateTime> _dueTimes = new Dictionary<string, DateTime>();
        private readonly object _lock = new object();
        private readonly Timer _timer;
        private int _checking;

        /// <summary>
        /// Creates the scheduler of the agent and starts its timer.
        /// </summary>
        public StandInScheduler(StandInAgent agent)
        {
            _agent = agent;
            _timer = new Timer(_ => CheckDueJobs(DateTime.Now), null, CheckInterval, CheckInterval);
        }

        /// <summary>
        /// The registered jobs by name (a copy).
        /// </summary>
        public IReadOnlyDictionary<string, SchedulerConfiguration> Jobs
        {
            get
            {
                lock (_lock)
                {
                    return new Dictionary<string, SchedulerConfiguration>(_jobs);
                }
            }
        }

        /// <summary>
        /// Removes the job.
        /// </summary>
        public Task UnRegisterAsync(string jobName)
        {
            lock (_lock)
            {
                _jobs.Remove(jobName);
                _dueTimes.Remove(jobName);
            }
            return Task.CompletedTask;
        }

        /// <summary>
        /// Adds or replaces the job; it falls due after the delay plus one interval.
        /// </summary>
        public Task RegisterOrUpdateAsync(SchedulerConfiguration configuration, string jobName, int delayInMinutes)
        {
            lock (_lock)
            {
                _jobs[jobName] = configuration;
                _dueTimes[jobName] = DateTime.Now.AddMinutes(delayInMinutes) + NextInterval(configuration);
            }
            return Task.CompletedTask;
        }

        /// <summary>
        /// Raises the event of every job due at the given time and schedules those jobs again. The
        /// timer calls this; a check still running makes the next one skip.
        /// </summary>
        public void CheckDueJobs(DateTime now)
        {
            if (Interlocked.Exchange(ref _checking, 1) == 1)
            {
                return;
            }
            try
            {
                List<string> dueJobs;
                lock (_lock)
                {
                    dueJobs = _dueTimes.Where(job => job.Value <= now).Select(job => job.Key).ToList();
                    foreach (string jobName in dueJobs)
                    {
                        _dueTimes[jobName] = now + NextInterval(_jobs[jobName]);
                    }
                }
                foreach (string jobName in dueJobs)
                {
                    try
                    {
                        Console.Error.WriteLine($"Scheduler stand-in: job {jobName} is due, raising its event");
                        _agent.RaiseEvent(jobName);
                    }
                    catch (Exception ex)
                    {
                        Console.Error.WriteLine($"Scheduler stand-in: job {jobName} failed: {ex.Message}");
                    }
                }
            }
            finally
            {
                Interlocked.Exchange(ref _checking, 0);
            }
        }

        /// <summary>
        /// Stops the timer.
        /// </summary>
        public void Dispose()
        {
            _timer.Dispose();
        }

        private static TimeSpan NextInterval(SchedulerConfiguration configuration)
        {
            if (configuration.PrimaryTriggerCondition == PrimaryTriggerCondition.DefaultRandomMinutesPeriodicSchedule)
            {
                int lower = configuration.LowerRandomNumberInDay;
                int upper = Math.Max(lower, configuration.UpperRandomNumberInDay);
                return TimeSpan.FromDays(Random.Shared.Next(lower, upper + 1));
            }
            return TimeSpan.FromMinutes(configuration.TimeIntervalInMinutes);
        }
    }
}
