/*
 * Builds NHibernate setup from a cloud data source, either as a full Configuration or as a Fluent
 * NHibernate persistence configurer, with DataSourceType naming the supported source.
 */
using BELLAREN.Infrastructure.Configuration;
using FluentNHibernate.Cfg.Db;
using NHibernate;

namespace BELLAREN.DataNh.DbConfiguration
{
    public interface IDbConfigurationBuilder
    {
        string DataSourceType { get; }

        NHibernate.Cfg.Configuration Configure(ICloudDataSource dataSource);

        IPersistenceConfigurer GetPersistenceConfigurer(ICloudDataSource dataSource);
    }
}
