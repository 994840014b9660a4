/*
 * Supplies a do-nothing IGeneralRepository and a reflection helper that reads a repository's
 * domain type. The fake's write operations complete at once without effect, and its queries yield
 * null lists. GetRepositoryDomain looks for IRepositoryDomain<T> on the repository's base class
 * and returns T only when T implements IDomain, otherwise null.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using BELLAREN.Data.Core;
using NHibernate;
using System.Reflection;
using BELLAREN.Data.RepositoryProvider;

namespace BELLAREN.Data.Repository
{
	//Фейковый репозиторий нужен для того, что бы внедрить его в репозиторий(EntityImportRepository), для которого провадйер (AdditionalRepositoryProvider) не смог определить конкретный домейн
	public class FakeGeneralRepository : IGeneralRepository, IRepository
	{
		private readonly string containerKey;
		public string ContainerKey
		{
			get { return this.containerKey; }
		}

		public Task Insert(Object entity)
		{
	
			return Task.CompletedTask;
		}

		public Task Delete(Object entity)
		{
		
			return Task.CompletedTask;
		}

		public Task SaveChangesAsync()
		{
			return Task.CompletedTask;
		}

		public Task Update(Object entity)
		{
			return Task.CompletedTask;
		}

		/// <summary>
		/// Resolves to null, not an empty list, so callers that enumerate the result must check for
		/// null first.
		/// </summary>
		public async Task<IList<TEntity>> FindDescending<TEntity>(System.Linq.Expressions.Expression<Func<TEntity, bool>> wherExpression) where TEntity : class
		{
			return await Task.FromResult<IList<TEntity>>(null);
		}

		public async Task<IList<TEntity>> FindAscending<TEntity>(System.Linq.Expressions.Expression<Func<TEntity, bool>> wherExpression) where TEntity : class
		{
			return await Task.FromResult<IList<TEntity>>(null);
		}

		public async Task<IList<TEntity>> FindDescending<TEntity>(System.Linq.Expressions.Expression<Func<TEntity, bool>> wherExpression, System.Linq.Expressions.Expression<Func<TEntity, Object>> orderByExpression) where TEntity : class
		{

			return await Task.FromResult<IList<TEntity>>(null);
		}

		public async Task<IList<TEntity>> FindAscending<TEntity>(System.Linq.Expressions.Expression<Func<TEntity, bool>> wherExpression, System.Linq.Expressions.Expression<Func<TEntity, Object>> orderByExpression) where TEntity : class
		{

			return await Task.FromResult<IList<TEntity>>(null);
		}
	}
	
	public static class RepositoryHelper
	{
		public static Type GetRepositoryDomain(Type TRepository)//приходит наш репрезиторий. Если репозитрий наследуется от его родительского интерфейса то определяем гет его домейн
		{
			// For a class, the interfaces come from its base class (GetInterfaces includes
			// inherited ones), so interfaces declared only on the class itself are ignored. A type
			// without a base, such as an interface, is searched itself. A class deriving straight
			// from object finds no interfaces and yields null.
			Type baseType = TRepository.BaseType ?? TRepository;
			if (baseType != null)
			{
				var repositoryDomainType = baseType.GetInterfaces().FirstOrDefault(tt => tt.IsGenericType && tt.GetGenericTypeDefinition() == typeof(IRepositoryDomain<>));
				if (repositoryDomainType != null)
				{
					Type domainType = repositoryDomainType.GetGenericArguments()[0];
					// GetInterfaces lists inherited interfaces too, so T qualifies even when it
					// reaches IDomain through another interface.
					foreach (var type in domainType.GetInterfaces())
					{
						if (type == typeof(IDomain))
						{
							return domainType;
						}
					}
				}
			}
			return null;
		}
		
	}
}
