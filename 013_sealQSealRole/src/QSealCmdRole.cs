using System.Security.Cryptography;
using BELLAREN.Infrastructure;
using BELLAREN.Infrastructure.Commands;
using BELLAREN.Infrastructure.IoC;
using seal.QSealDto;
using seal.QSealRole.Abstracts;
using seal.QSealRole.Cache;
using seal.QSealRole.Config;
using seal.QSealRole.Schedule;
using seal.QSealRole.Websocket;
using wpe.access;
using WebSocket.Client;
using WebSocket.Client.Client;

namespace seal.QSealRole
{
    public class QSealCmdRole : StartupModuleBase
    {
        /// <summary>
        /// Schedules hourly certificate revalidation before the websocket is opened, so hub
        /// requests can already find cached validation reports.
        /// </summary>
        public override void Run(IStartupContext context)
        {
            //sign Certificates quality valitadion
            context.CronJob<SealValidationCommand>(3600);

            //websocket
            context.InitWebSocket();
        }

        public override void Configure(IRegistrationBuilder builder)
        {
            // Command handlers are found by scanning this assembly, so a new handler only needs to
            // live here to be routed.
            builder.RegisterCommandHandlersFromAssembly(typeof(QSealCmdRole).Assembly);
            // One shared cache instance, so reports written by the validation job are visible to
            // the seal handlers.
            builder.Register<MemCache>().As<IMemCache>().Singleton();
            // The hub client is the one WSocket.InitWebSocket makes in Run; handlers that take
            // IWebSocketClient in their constructor get that same client.
            builder.Register<IWebSocketClient>(scope => ClientWebSocketFactory.GetSocket());
        }
    }
}
