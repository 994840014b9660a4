/*
 * Startup extensions that schedule a recurring command. Each call resolves the command gateway
 * from the container and fails if it is missing. It then creates a new Cron, adds one job for the
 * command type and starts the scheduler.
 */
using System.Data;
using BELLAREN.Infrastructure;
using BELLAREN.Infrastructure.Commands;
using BELLAREN.Infrastructure.IoC;
using seal.QSealRole.Common;

namespace seal.QSealRole.Schedule
{
    public static class CronExtension
    {
        public static void CronJob<TCommandDto>(this IStartupContext context, int seconds) where TCommandDto:class,ICommandDto, new()
        {
            var gateway = 
                context.Container.Resolve<ICommandGateway>() 
                     ?? throw new NoNullAllowedException("Nie odnaleziono kontekstu ICommandGateway");

            var cron = new Cron(gateway);

            cron.AddJob<TCommandDto>(seconds);
            cron.Start();
        }
        
        /// <summary>
        /// Takes a Quartz cron expression in place of an interval in seconds.
        /// </summary>
        public static void CronJob<TCommandDto>(this IStartupContext context, string timeTable) where TCommandDto:class,ICommandDto, new()
        {
            var gateway = 
                context.Container.Resolve<ICommandGateway>() 
                     ?? throw new NoNullAllowedException("Nie odnaleziono kontekstu ICommandGateway");

            var cron = new Cron(gateway);

            cron.AddJob<TCommandDto>(timeTable);
            cron.Start();
        }
    }

}
