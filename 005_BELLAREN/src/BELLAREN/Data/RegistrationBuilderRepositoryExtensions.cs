/*
 * Scans an assembly for concrete subclasses of a given repository base type and registers each one
 * with the IoC builder under scoped lifetime. For each match it picks the most derived interface
 * the class implements. It registers the class as that interface, plus a
 * ConfiguredRepositoryProvider for it. If the class also implements ITransactionalRepository<T>,
 * it registers the class under that interface too, plus a
 * TransactionalRepositoryDomainProviderBase<T> provider. The four private generic helpers are
 * reached only through reflection, because their type arguments are known only at run time.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using BELLAREN.Data.Core;
using BELLAREN.Data.RepositoryProvider;
using BELLAREN.Infrastructure.IoC;
using BELLAREN.Infrastructure.Logging;
using NHibernate;

namespace BELLAREN.Data
{
	public static class RegistrationBuilderRepositoryExtensions
	{
		private static readonly ILogger Logger = LogManager.Get("BELLAREN.Data.Repository.RegistrationBuilderRepositoryExtensions");
		public static void RegisterAssemblyRepositoriesAndProviders(this IRegistrationBuilder builder, Assembly assembly,
			Type repositoryBaseClass)
		{
			Logger.Trace("Register assembyl {0}", assembly.GetName().Name);
            // The helpers are looked up by name string, so renaming one makes GetMethod return
            // null and the later MakeGenericMethod call throw NullReferenceException.
            var transactionalRegistrationMethod = typeof(RegistrationBuilderRepositoryExtensions).GetMethod("RegisterTransactionRepositoryToBuilder", BindingFlags.Static | BindingFlags.NonPublic);
			var transactionalDomainProviderRegistrationMethod = typeof(RegistrationBuilderRepositoryExtensions).GetMethod("RegisterTransactionRepositoryProviderToBuilder", BindingFlags.Static | BindingFlags.NonPublic);
            
			var repositoriesWithoutDomainsRegistrationMethod = typeof(RegistrationBuilderRepositoryExtensions).GetMethod("RegisterRepositoryToBuilder", BindingFlags.Static | BindingFlags.NonPublic);			
			var repositoriesWithoutDomainProviderRegistrationMethod = typeof(RegistrationBuilderRepositoryExtensions).GetMethod("RegisterRepositoryProviderToBuilder", BindingFlags.Static | BindingFlags.NonPublic);
			
			// IsAssignableFrom also matches repositoryBaseClass itself, so the base type is
			// registered as well unless it is abstract.
			foreach (
				var concrete in
				from type in assembly.GetTypes() where repositoryBaseClass.IsAssignableFrom(type) select type)
			{
				if (concrete.IsAbstract)
				{
					continue;
				}
				
				Logger.Trace("Starting registration RegisterTransactionRepositoryToBuilder and RegisterTransactionRepositoryProviderToBuilder to {0}", concrete);  
				// If the class implements no interfaces this is null, and MakeGenericMethod then
				// throws ArgumentNullException. An interface that does not derive from IRepository
				// breaks the helper's constraint, and MakeGenericMethod throws ArgumentException.
				var baseInterface = GetLowerInterface(concrete.GetInterfaces()); //Получаем наиболее глубокий реализуемый интерфейс, а это должен быть IGeneralRepository
				// Invoke runs the static helper with a null target, and any exception the helper
				// raises arrives wrapped in TargetInvocationException.
				repositoriesWithoutDomainsRegistrationMethod.MakeGenericMethod(concrete, baseInterface).Invoke(null, new object[] {builder});
				repositoriesWithoutDomainProviderRegistrationMethod.MakeGenericMethod(baseInterface).Invoke(null, new object[] { builder });

                
				Type domainType = GetDomainTypeFromIGeneralRepository(concrete);
				if (domainType == null)
				{
					continue;
				}

				// The domain type must implement ITransactionalDomain, or MakeGenericMethod throws
				// ArgumentException.
				transactionalRegistrationMethod
					.MakeGenericMethod(concrete, domainType)
					.Invoke(null, new object[] {builder });
				transactionalDomainProviderRegistrationMethod
					.MakeGenericMethod(domainType)
					.Invoke(null, new object[] { builder });				
			}
		}

		//используется через рефлексию из метода RegisterAssemblyRepositoriesAndProviders
		private static void RegisterTransactionRepositoryToBuilder<TRepository, TDomain>(IRegistrationBuilder builder) where TDomain : ITransactionalDomain
		{
			builder
				.Register<TRepository>()
                .As<ITransactionalRepository<TDomain>>()
				.Scoped();
		}

		//используется через рефлексию из метода RegisterAssemblyRepositoriesAndProviders
		private static void RegisterRepositoryToBuilder<TRepository, TIRepository>(IRegistrationBuilder builder) where TIRepository : IRepository
		{
			builder
				.Register<TRepository>()
                .As<TIRepository>()
				.Scoped();

		}

		//используется через рефлексию из метода RegisterAssemblyRepositoriesAndProviders
		private static void RegisterTransactionRepositoryProviderToBuilder<TDomain>(IRegistrationBuilder builder) where TDomain : ITransactionalDomain
		{
			
            builder
				.Register<TransactionalRepositoryDomainProviderBase<TDomain>>() //Регистрируем TransactionalRepositoryDomainProviderBase<TDomain> как реализацию ITransactionalRepositoryProvider<TDomain>
				.As<ITransactionalRepositoryProvider<TDomain>>()
				.Scoped();
		}

		//используется через рефлексию из метода RegisterAssemblyRepositoriesAndProviders
		private static void RegisterRepositoryProviderToBuilder<TIRepository>(IRegistrationBuilder builder) where TIRepository : IRepository
		{
			builder
				.Register<ConfiguredRepositoryProvider<TIRepository>>()  //Регистрация ConfiguredRepositoryProvider<TIRepository> как реализации IRepositoryProvider<TIRepository> 
                .As<IRepositoryProvider<TIRepository>>()
				.Scoped();			
		}
		
		//Метод достает наиболее глубоко лежащий интерфейс, который является общим для любого из интерфейсов, или null если интерфейсов нет
		private static Type GetLowerInterface(params Type[] types)
		{
			if (types.Length == 0)
			{
				return null;
			}
			if (types.Length == 1)
			{
				return types[0];
			}

			Dictionary<Type, int> dict = new Dictionary<Type, int>();;
			foreach (var curretType in types)
				dict.Add(curretType, 0);

			foreach (var curretType in types)
			foreach (var baseType in types)
			{
				if (curretType.IsAssignableFrom(baseType))
				{
					dict[baseType] += 1;
				}
			}

			Type result = null;
			int maxValue = -1;
			foreach (var kvp in dict)
				if (kvp.Value >= maxValue)
				{
					maxValue = kvp.Value;
					result = kvp.Key;
				}
			
			return result;
		}
		
		//Этот метод получает все реализуемые интерфейсы, если среди них есть ITransactionalRepository<T>, то отдает тип Т
		private static Type GetDomainTypeFromIGeneralRepository(Type type)
		{
			// If the class implements several closed ITransactionalRepository<> interfaces, only
			// the first one found is used.
			var genericType = type.GetInterfaces().FirstOrDefault(i => i.IsGenericType && i.GetGenericTypeDefinition() == typeof(ITransactionalRepository<>));
			if (genericType == null)
			{
				return null;
			}
			
			return genericType.GetGenericArguments().FirstOrDefault();
		}
	}

}
