using BELLAREN.Infrastructure;
using BELLAREN.Infrastructure.Logging;
using BELLAREN.Infrastructure.Utility;
using System;
using System.Threading.Tasks;

namespace BELLAREN.AppCommon.Maintenance
{
    /// <summary>
    /// Объект работающий по таймеру с блокировкой
    /// </summary>
    public class MaintenanceBase : IDisposable
    {
        static ILogger _logger = LogManager.Get("MaintenanceBase");

        ScheduledJobRunner _service;

        IAsyncLock _locker;

        IClock _clock;
        public MaintenanceBase(IAsyncLock locker, IClock clock)
        {
            _clock = clock;
            _locker = locker;
        }

        /// <summary>
        /// Null due and interval times are handed to ScheduledJobRunner unchanged.
        /// </summary>
        protected void InitializeMaintenance(TimeSpan? dueTime = null, TimeSpan? intervalTime = null)
        {
            _service = new ScheduledJobRunner(_locker, _clock, DoMaintenanceAsync, dueTime, intervalTime);
        }
        /// <summary>
        /// Планирует следующее срабатывание обслуживания на указанную дату или на "никогда", если DateTime.MaxValue
        /// </summary>
        protected void ScheduleNextMaintenance(DateTime utcDate)
        {
            _service.ScheduleRun(utcDate);
        }

        /// <summary>
        /// Обработчик таймера. Переопределяется в потомках
        /// </summary>
        /// <returns>Дата следующего срабатывания</returns>
        protected virtual Task<DateTime?> DoMaintenanceAsync()
        {
            // The default returns DateTime.MaxValue, which means the handler is never scheduled to
            // run again.
            return Task.FromResult<DateTime?>(DateTime.MaxValue);
        }

        public virtual void Dispose()
        {
            _service?.Dispose();
        }
    }
}
