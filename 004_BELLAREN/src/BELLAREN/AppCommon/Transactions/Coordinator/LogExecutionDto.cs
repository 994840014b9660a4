/*
 * Turns one transaction log object into a flat record with string data, a category key, a host
 * string and a success flag. The three typed constructors always set Success to true. The object
 * constructor picks a builder from the log's runtime type and passes the caller's success value
 * through. Any other type, or null, goes to a fallback branch.
 */
using System;
using System.Linq;
using Grace.DependencyInjection.Extensions;
using BELLAREN.AppCommon.Transactions.Common;
using BELLAREN.Infrastructure;

namespace BELLAREN.AppCommon.Transactions.Coordinator
{
    public class LogExecutionDto
    {
        public LogExecutionDto(CommandTransactionLog command, string commandCommand)
        {
            AddCommandLog(command, commandCommand, true);
        }

        public LogExecutionDto(RepositoriesTransactionLog repositories, string commandCommand)
        {
            AddRepositoriesLog(repositories, commandCommand, true);
        }

        public LogExecutionDto(MessageTransactionLog message, string commandCommand)
        {
            AddMessageLog(message, commandCommand, true);
        }

        public LogExecutionDto(object log, string commandCommand, bool success)
        {
            switch (log)
            {
                case CommandTransactionLog commandTransactionLog:
                    AddCommandLog(commandTransactionLog, commandCommand, success);
                    break;
                case RepositoriesTransactionLog repositoriesTransactionLog:
                    AddRepositoriesLog(repositoriesTransactionLog, commandCommand, success);
                    break;
                case MessageTransactionLog messageTransactionLog:
                    AddMessageLog(messageTransactionLog, commandCommand, success);
                    break;
                default:
                    // The fallback sets only Data and Type, so Host stays null and Success stays
                    // false whatever success was passed. A null log matches no type pattern, lands
                    // here, and GetType throws NullReferenceException.
                    Data = new[] { log.GetType().AssemblyQualifiedName };
                    Type = LogKeys.FourthLookupKey;
                    break;
            }
        }

        public string[] Data { get; private set; }

        public string Type { get; private set; }

        public string Host { get; private set; }

        public bool Success { get; private set; }

        private void AddCommandLog(CommandTransactionLog command, string cqrsCommand, bool success)
        {
            // A command log gives a single-element Data array holding its command text, and its
            // full command type becomes Host.
            Data = new[] { command.Command };
            Type = LogKeys.FirstLookupKey;
            Host = command.TransactionCommandFullType;
            Success = success;
        }

        private void AddRepositoriesLog(RepositoriesTransactionLog repositories, string cqrsCommand, bool success)
        {
            // ToArray builds a new array, so changes made later to the source sequence do not show
            // up in Data.
            Data = repositories.TransactionEntityFullType.ToArray();
            Type = LogKeys.SecondLookupKey;
            Host = repositories.Host;
            Success = success;
        }

        private void AddMessageLog(MessageTransactionLog message, string cqrsCommand, bool success)
        {
            // The raw body bytes are stored as Base64 text, so the bytes 1, 2, 3 become "AQID". A
            // null Body makes Convert throw ArgumentNullException.
            Data = new[] { Convert.ToBase64String(message.Body) };
            Type = LogKeys.ThirdLookupKey;
            Host = message.FullType;
            Success = success;
        }

        /// <summary>
        /// These keys are the only values ever assigned to Type, one per branch: command,
        /// repositories, message and the fallback.
        /// </summary>
        private static class LogKeys
        {
             public static string FirstLookupKey => "Cqrs";
             public static string SecondLookupKey => "Common";
             public static string ThirdLookupKey => "Message";
             public static string FourthLookupKey => "Invoke";
        }
    }
}
