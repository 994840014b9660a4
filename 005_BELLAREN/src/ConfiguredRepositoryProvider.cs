/*
 * Prepares a repository through the first ORM provider that recognises it and makes sure its
 * database connection is open before returning it. Both Get overloads walk the providers in order,
 * keep what SetUpRepository returns, and then request the connection for the repository's
 * ContainerKey, which is opened and cached on first use. They differ only in the group they pass,
 * null or dbGroup. With no repository or no matching provider they return default(T).
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using BELLAREN.Data.Core;
using BELLAREN.Data.Connection;
using BELLAREN.Data.RepositoryProvider;

class ConfiguredRepositoryProvider<T> : IRepositoryProvider<T> where T : IRepository
{
    private T _repository;
    private IEnumerable<IOrmRepositoryProvider> _repositoryOrmProviders;
    private readonly IDbConnectionManager _dbProvider;

    public ConfiguredRepositoryProvider(
        T repository,
        IEnumerable<IOrmRepositoryProvider> repositoryOrmProviders,
        IDbConnectionManager dbProvider)
    {
        _repository = repository;
        _repositoryOrmProviders = repositoryOrmProviders;
        this._dbProvider = dbProvider;
    }

    public async Task<T> Get()
    {
        if (this._repository != null) {
            foreach (var provider in _repositoryOrmProviders) {
                if (provider.IsOrmRepository(_repository)) {
                    // Stored back into the field, so a later Get hands the already set-up instance
                    // to SetUpRepository again.
                    this._repository = (T)provider.SetUpRepository(_repository, null);
                    await _dbProvider.GetConnection(this._repository.ContainerKey);
                    return _repository;
                }
            }
        }
        return default(T);
    }

    public async Task<T> Get(string dbGroup)
    {
        if (this._repository != null) {
            foreach (var provider in _repositoryOrmProviders) {
                if (provider.IsOrmRepository(_repository)) {
                    this._repository = (T)provider.SetUpRepository(_repository, dbGroup);
                    await _dbProvider.GetConnection(this._repository.ContainerKey);
                    return _repository;
                }
            }
        }
        return default(T);
    }

}
