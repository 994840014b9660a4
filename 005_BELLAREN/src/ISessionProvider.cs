/*
 * Declares a disposable NHibernate session source keyed by container key: it opens a stateful
 * session, opens a stateless one synchronously or asynchronously, and releases the session for a
 * key.
 */
using System;
using System.Threading.Tasks;
using NHibernate;

internal interface ISessionProvider : IDisposable
{
    ISession OpenSession(string containerKey);

    IStatelessSession OpenStatelessSession(string containerKey);

    Task<IStatelessSession> OpenStatelessSessionAsync(string containerKey);

    void ReleaseSession(string containerKey);
}
