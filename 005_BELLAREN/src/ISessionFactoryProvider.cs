/*
 * Declares a disposable source that returns an NHibernate ISessionFactory for a container key.
 */
using System;
using NHibernate;

internal interface ISessionFactoryProvider : IDisposable
{
    ISessionFactory GetSessionFactory(string containerKey);
}
