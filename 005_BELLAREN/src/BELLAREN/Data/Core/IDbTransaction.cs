/*
 * Declares an asynchronous transaction with Commit and Rollback; BeforeCommit, AfterCommit and
 * Rollback(Func<Task>) register async callbacks and return the transaction for chaining.
 */
namespace BELLAREN.Data.Core;

using System;
using System.Data;
using System.Threading.Tasks;
public interface IDbTransaction
{
    Task Commit();

    Task Rollback();

    IDbTransaction BeforeCommit(Func<Task> action);

    IDbTransaction AfterCommit(Func<Task> action);

    IDbTransaction Rollback(Func<Task> action);
}
