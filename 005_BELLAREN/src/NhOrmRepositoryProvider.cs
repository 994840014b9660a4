/*
 * Two IOrmRepositoryProvider implementations prepare repositories for NHibernate access.
 * OrmRepositoryProvider recognises IGeneralRepository instances and hands back a new NhRepository
 * for the given domain. NhRepositoryProvider recognises NhRepositoryBase instances and injects the
 * session provider, context, transaction-domain log and clock into that same object.
 */
using System;
using BELLAREN.Data.Core;
using BELLAREN.Data.Repository;
using BELLAREN.Data.RepositoryProvider;
using BELLAREN.Data.Transaction;
using BELLAREN.DataNh.Core;
using BELLAREN.Infrastructure;

internal class OrmRepositoryProvider : IOrmRepositoryProvider
{
    private ISessionProvider _sessionProvider;
    private readonly IContext _context;
    private readonly IClock _clock;
    private readonly ITransactionDomainsLog _transactionDomainsLog;

    public OrmRepositoryProvider(ISessionProvider sessionProvider, IContext context, IClock clock, ITransactionDomainsLog transactionDomainsLog)
    {
        _sessionProvider = sessionProvider;
        _context = context;
        _clock = clock;
        _transactionDomainsLog = transactionDomainsLog;
    }

    public bool IsOrmRepository<TRepository>(TRepository repository) where TRepository : IRepository
    {
        return repository is IGeneralRepository;
    }

    /// <summary>
    /// The domain is mandatory: null or empty throws ArgumentNullException. The passed repository
    /// is not returned; a new NhRepository for the domain is returned instead, carrying the session
    /// provider and context.
    /// </summary>
    public IRepository SetUpRepository<TRepository>(TRepository repository, string domain = null)
        where TRepository : IRepository
    {
        if (string.IsNullOrEmpty(domain))
        {
            throw new ArgumentNullException(nameof(domain));
        }

        return new NhRepository(domain) { SessionProvider = _sessionProvider, Context = _context };
    }
}

internal class NhRepositoryProvider : IOrmRepositoryProvider
{
    private ISessionProvider _sessionProvider;
    private readonly IContext _context;
    private readonly IClock _clock;
    private readonly ITransactionDomainsLog _transactionDomainsLog;

    public NhRepositoryProvider(ISessionProvider sessionProvider, IContext context, IClock clock, ITransactionDomainsLog transactionDomainsLog)
    {
        _sessionProvider = sessionProvider;
        _context = context;
        _clock = clock;
        _transactionDomainsLog = transactionDomainsLog;
    }

    public bool IsOrmRepository<TRepository>(TRepository repository) where TRepository : IRepository
    {
        return repository is NhRepositoryBase;
    }

    /// <summary>
    /// Repositories that are not NhRepositoryBase come back unchanged. A domain that is null or
    /// whitespace leaves SessionKeyOverride as it was, so the repository keeps its own session key.
    /// </summary>
    public IRepository SetUpRepository<TRepository>(TRepository repository, string domain = null)
        where TRepository : IRepository
    {
        if (repository is NhRepositoryBase nhrep)
        {
            nhrep.SessionStore = _sessionProvider;
            nhrep.Context = _context;
            nhrep.TransactionDomainsLog = _transactionDomainsLog;
            nhrep.Clock = _clock;
            if (!string.IsNullOrWhiteSpace(domain)) nhrep.SessionKeyOverride = domain;
        }
        return repository;
    }
}
