/*
 * Answers per command whether it is a transaction or an auto-transaction and gives an optional
 * retry delay.
 */
using BELLAREN.Infrastructure.Commands;

internal interface ICommandRetryPolicy
{
    bool IsTransaction(ICommandDto command);
    bool IsAutoTransaction(ICommandDto command);
    int? GetRetryDelay(ICommandDto command);
    void Subscribe();
}
