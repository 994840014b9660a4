/*
 * Runs an async action on a one-shot timer and uses the time the action returns to choose the next
 * run, merging overlapping triggers. ScheduleRun moves the timer only toward an earlier time while
 * a pending time is still ahead. The timer callback runs OnTimer, which checks _running under the
 * async lock, invokes the action, waits the optional spacing and then reschedules. A trigger
 * arriving mid-run only sets _scheduledAfterCurrentRun, which forces an immediate follow-up run.
 * _scheduledDateUtc, the pending target time, is shared by both paths.
 */
using System;
using System.Diagnostics;
using System.Threading;
using System.Threading.Tasks;
using BELLAREN.Infrastructure;
using BELLAREN.Infrastructure.Logging;
using BELLAREN.Infrastructure.Utility;

internal class ScheduledJobRunner: IDisposable
{
    public ScheduledJobRunner(
        IAsyncLock asyncLock, IClock clock, Func<Task<DateTime?>> action, TimeSpan? initialDelay = null,
        TimeSpan? spacing = null)
    {
        _asyncLock = asyncLock;
        _clock = clock;
        _action = action ?? throw new ArgumentNullException(nameof(action));
        _spacing = spacing ?? TimeSpan.Zero;
        
        // Without initialDelay the due time of -1 leaves the timer disarmed until ScheduleRun arms
        // it, and a period of Infinite makes every arming fire once. With initialDelay of 2 s, the
        // first callback comes after 2000 ms.
        _timer = new Timer(OnTimerCallback, null, initialDelay.HasValue ? (int)initialDelay.Value.TotalMilliseconds : -1, Timeout.Infinite);
    }
    
    public void ScheduleRun(DateTime? nextRunTime = null)
    {
        DateTime now = _clock.UtcNow;
        // A null or past time means run as soon as possible.
        if (!nextRunTime.HasValue || nextRunTime.Value < now)
        {
            nextRunTime = now;
        }

        bool loggingIsEnabledForTrace = _logger.IsEnabled(LogLevel.Trace);
        if (loggingIsEnabledForTrace)
        {
            _logger.Trace("Scheduling: {NextRunDate}", nextRunTime.Value);
        }
        
        // DateTime.MaxValue means no run, so an action returning it stops further scheduling.
        if (nextRunTime.Value == DateTime.MaxValue)
        {
            if (loggingIsEnabledForTrace)
            {
                _logger.Trace("No runs scheduled");
            }
            return;
        }

        // Example: the pending run is at 10:00:05 and it is now 10:00:00. A request for 10:00:08
        // is ignored, while one for 10:00:03 moves the timer earlier. Once the pending time has
        // passed, any request is accepted.
        if (_scheduledDateUtc > now && nextRunTime.Value > _scheduledDateUtc)
        {
            if (loggingIsEnabledForTrace)
            {
                _logger.Trace("Already scheduled for an earlier date: {ScheduledTicks} vs {NextRunTicks}", nextRunTime.Value.Ticks, _scheduledDateUtc.Ticks);
            }
            return;
        }

        if (_scheduledDateUtc == nextRunTime)
        {
            if (loggingIsEnabledForTrace)
            {
                _logger.Trace("Already scheduled for the exact same time");
            }
            return;
        }

        // The unlocked checks above only avoid taking the lock. The repeated checks below decide,
        // because another caller may change _scheduledDateUtc in between.
        using (_asyncLock.Lock())
        {
            // recheck after lock
            if (_scheduledDateUtc > now && nextRunTime.Value > _scheduledDateUtc)
            {
                if (loggingIsEnabledForTrace)
                {
                    _logger.Trace("Already scheduled for an earlier date: {ScheduledTicks} vs {NextRunTicks}", nextRunTime.Value.Ticks, _scheduledDateUtc.Ticks);
                }
                return;
            }

            if (_scheduledDateUtc == nextRunTime)
            {
                if (loggingIsEnabledForTrace)
                {
                    _logger.Trace("Already scheduled for the exact same time");
                }
                return;
            }

            var dueTime = nextRunTime.Value;
            // Rounding up keeps the timer from firing before the target time, and zero is the
            // floor. For example, 1.2 ms becomes 2 ms.
            int dueTimeMs = Math.Max((int)Math.Ceiling(dueTime.Subtract(now).TotalMilliseconds), 0);
            _scheduledDateUtc = nextRunTime.Value;

            if (_scheduledRunDateUtc == DateTime.MinValue)
            {
                _scheduledRunDateUtc = _scheduledDateUtc;
            }
            
            if (loggingIsEnabledForTrace)
            {
                _logger.Trace("Scheduled for delay {Delay} ms", dueTimeMs);
            }

            _timer.Change(dueTimeMs, Timeout.Infinite);
        }
    }
    
    private void OnTimerCallback(object state)
    {
        // The timer callback is synchronous, so its thread-pool thread blocks for the whole run,
        // including the spacing delay.
        OnTimer().AnyContext().GetAwaiter().GetResult();
    }

    private async Task OnTimer()
    {
        bool loggingIsEnabledForTrace = _logger.IsEnabled(LogLevel.Trace);
        
        // An unlocked fast path; the same test is repeated under the lock.
        if (_running)
        {
            if (loggingIsEnabledForTrace)
            {
                _logger.Trace("asyncLock: timer is still running, rescheduling for another run after it finished");
            }

            // Ensure we schedule another run after this one has happened.
            _scheduledAfterCurrentRun = true;
            return;
        }
        
        if (loggingIsEnabledForTrace)
        {
            _logger.Trace("asyncLock: timer is not running, wait for lock");
        }
        
        using (await _asyncLock.LockAsync().AnyContext())
        {
            if (_running)
            {
                if (loggingIsEnabledForTrace)
                {
                    _logger.Trace("asyncLock: timer is still running, rescheduling for another run after it finished");
                }

                _scheduledAfterCurrentRun = true;
                return;
            }
            
            _scheduledRunDateUtc = _clock.UtcNow;
        }

        try
        {
            _running = true;
            DateTime? nextRunTime = null;
            var stopwatch = Stopwatch.StartNew();

            try
            {
                nextRunTime = await _action().AnyContext();
            }
            catch (Exception ex)
            {
                if (_logger.IsEnabled(LogLevel.Error))
                    _logger.Error(ex, "Error during processing action: {Message}", ex.Message);
                // A throwing action leaves nextRunTime null but forces an immediate rerun after
                // the spacing.
                _scheduledAfterCurrentRun = true;
            }
            finally
            {
                stopwatch.Stop();
                if (loggingIsEnabledForTrace)
                {
                    _logger.Trace("Processing took {ProcessingTime}", stopwatch.Elapsed);
                }
            }

            if (_spacing > TimeSpan.Zero)
            {
                if (loggingIsEnabledForTrace)
                {
                    _logger.Trace("Waiting {Spacing}", _spacing);
                }
                // _running stays true during the spacing, so timer ticks in that window only set
                // the rerun flag.
                await Task.Delay(_spacing).AnyContext();
                if (loggingIsEnabledForTrace)
                {
                    _logger.Trace("Wait done");
                }
            }

            // A returned time at most 10 ms ahead is treated as due and scheduled at this padded
            // instant.
            var utcNow = _clock.UtcNow.AddMilliseconds(10); // account for timing inconsistencies
            if (_scheduledAfterCurrentRun || (nextRunTime.HasValue && nextRunTime.Value <= utcNow))
            {
                ScheduleRun(utcNow);
            }
            else if (nextRunTime.HasValue)
            {
                ScheduleRun(nextRunTime.Value);
            }
        }
        catch (Exception ex)
        {
            if (_logger.IsEnabled(LogLevel.Error))
                _logger.Error(ex, "Error during timer callback: {Message}", ex.Message);
        }
        finally
        {
            // Reset even after a failure, so later ticks are not taken for an overlapping run.
            _running = false;
            _scheduledAfterCurrentRun = false;
        }

        if (loggingIsEnabledForTrace)
        {
            _logger.Trace("asyncLock: completed");
        }
    }
    
    private readonly Timer _timer;
    private readonly Func<Task<DateTime?>> _action;
    private readonly TimeSpan _spacing;
    private bool _running;
    private bool _scheduledAfterCurrentRun;

    private static readonly ILogger _logger = LogManager.Get("Lock Scheduler");

    private readonly IAsyncLock _asyncLock;
    private readonly IClock _clock;
    /// <summary>
    /// MaxValue marks nothing pending. No request can be later than it, so the first ScheduleRun
    /// always passes the early-exit checks.
    /// </summary>
    private DateTime _scheduledDateUtc = DateTime.MaxValue;
    private DateTime _scheduledRunDateUtc = DateTime.MinValue;

    public void Dispose()
    {
        // Disposing the timer stops future callbacks, but a run already in progress is not
        // awaited.
        _timer?.Dispose();
    }
}
