/*
 * Runs commands on a schedule by registering Quartz jobs on the default scheduler. When a job
 * fires, it builds a new command object of the given type and sends it through a command gateway
 * held in a static field. The field is static because Quartz creates job instances itself and
 * cannot pass the gateway in. AddJob registers a job and Start starts the scheduler.
 */
using System;
using System.Threading.Tasks;
using BELLAREN.Infrastructure.Commands;
using Quartz;
using Quartz.Impl;

namespace seal.QSealRole.Schedule
{
    class Cron:ICron, IDisposable
    {

        /// <summary>
        /// Static and shared by every Cron instance, so constructing another Cron replaces the
        /// gateway used by all jobs already scheduled.
        /// </summary>
        private static ICommandGateway _gateway;
        
        private readonly IScheduler _scheduler = StdSchedulerFactory.GetDefaultScheduler().Result;
        
        public Cron(ICommandGateway gateway)
        {
            _gateway = gateway;
        }

        public void Start()
        {
            if (!_scheduler.IsStarted)
            {
                _scheduler.Start();
            }
        }

        /// <summary>
        /// Ogólny - zawiera wszystkie funkcje uruchamianie i zarządzania procesem
        /// </summary>
        private class TheJob<TDto> : IJob  where TDto : class, ICommandDto, new()
        {
            public async Task Execute(IJobExecutionContext context)
            {
                var command = new TDto();
                await _gateway.Send(command);
            }
        }

        /// <summary>
        /// Dodawaj rodzajów prac cyklicznych
        /// </summary>
        public void AddJob<TDto>(int seconds) where TDto : class, ICommandDto, new()
        {

            IJobDetail job = JobBuilder.Create<TheJob<TDto>>().Build();

            // Fires immediately and then every given number of seconds without end; 3600 gives one
            // run at start and then one each hour.
            ITrigger trigger = TriggerBuilder.Create().StartNow()
                .WithSimpleSchedule(x => x
                    .WithIntervalInSeconds(seconds)
                    .RepeatForever())
                .Build();
            
            _scheduler.ScheduleJob(job,trigger);
        }
        public void AddJob<TDto>(string timeTable) where TDto : class, ICommandDto, new()
        {
            IJobDetail job = JobBuilder.Create<TheJob<TDto>>().Build();
            ITrigger trigger = TriggerBuilder.Create().StartNow().WithCronSchedule(timeTable).Build();

            _scheduler.ScheduleJob(job, trigger);
        }


        public void Dispose()
        {
            if (!_scheduler.IsShutdown)
            {
                _scheduler.Shutdown();
            }
        }
        

    }
}
