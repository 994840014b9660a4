/*
 * Defines the test entity hierarchy, its NHibernate command repositories and the Fluent NHibernate
 * class maps. TestEntity holds a string Id, a creation date, an owner id, Atr1 and four
 * lock-transaction fields, and TestEntity2 and TestEntity5 each add one more date. Every
 * repository derives from NhCommandRepositoryDomainBase and uses container key "TEST", the same
 * key TestRole uses when it registers migrations. Each map ties its class to a table of its own,
 * and the application assigns the Ids instead of NHibernate generating them.
 */
using FluentNHibernate.Mapping;
using BELLAREN.Data.Core;
using BELLAREN.DataNh.Core;
using NHibernate.Linq;

namespace BellarenTestRole.NhRepo
{
    public class TestEntity : IDomain
    {
        public TestEntity()
        {
        }

        private string _id;
        private System.DateTime _dataUtworzenia;
        private string _idPodmiotWlascicielBiznesowy;

        public override int GetHashCode()
        {
            return HashCode.Combine(Id, DataUtworzenia, IdPodmiotWlascicielBiznesowy);
        }

        /// <summary>
        /// A null argument or a non-TestEntity gives false. Only Id is compared, and because `as`
        /// accepts subclasses, a TestEntity2 with the same Id also counts as equal.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (obj == null)
                return false;

            var other = obj as TestEntity;

            return (other != null && Id == other.Id);
        }

        /// <summary>
        /// Members are virtual so that NHibernate can build lazy-loading proxies of the class.
        /// </summary>
        public virtual System.DateTime DataUtworzenia
        {
            get => _dataUtworzenia;
            set
            {
                _dataUtworzenia = value;
            }
        }

        public virtual string Id
        {
            get => _id;
            set
            {
                _id = value;
            }
        }

        public virtual string IdPodmiotWlascicielBiznesowy
        {
            get => _idPodmiotWlascicielBiznesowy;
            set { _idPodmiotWlascicielBiznesowy = value; }
        }

        public virtual string Atr1 { get; set; }
        /// <summary>
        /// The four lock fields are nullable and map to nullable columns;
        /// TestEntityCommandRepository.GetLockedByTransaction passes a transaction id to the base
        /// class's GetByLockTransaction.
        /// </summary>
        public virtual string? LockTransactionShadowCopy { get; set; }
        public virtual string? LockTransactionId { get; set; }
        public virtual DateTime? LockTransactionDate { get; set; }
        public virtual string? LockTransactionDomainId { get; set; }

        /// <summary>
        /// The maps use GeneratedBy.Assigned, so NHibernate never creates a key, and this method is
        /// one way to give the entity a fresh Guid Id before saving.
        /// </summary>
        public virtual void ResetId()
        {
            Id = Guid.NewGuid().ToString();
        }

        /// <summary>
        /// Copies only the Id from the other entity; every other field stays as it is.
        /// </summary>
        public virtual void SetId(TestEntity domain)
        {
            Id = domain.Id;
        }
    }

    /// <summary>
    /// Inherits every TestEntity member and adds one date, and TestEntity2Map maps it to a table of
    /// its own.
    /// </summary>
    public class TestEntity2 : TestEntity
    {
        private System.DateTime _dataUtworzenia2;

        public TestEntity2()
        {

        }

        public virtual System.DateTime DataUtworzenia2
        {
            get => _dataUtworzenia2;
            set
            {
                _dataUtworzenia2 = value;
            }
        }

    }

    /// <summary>
    /// Derives from TestEntity2, so it carries both DataUtworzenia and DataUtworzenia2 as well as
    /// DataUtworzenia5.
    /// </summary>
    public class TestEntity5 : TestEntity2
    {
        private System.DateTime _dataUtworzenia5;

        public TestEntity5()
        {

        }

        public virtual System.DateTime DataUtworzenia5
        {
            get => _dataUtworzenia5;
            set
            {
                _dataUtworzenia5 = value;
            }
        }

    }

    public class TestEntityCommandRepository : NhCommandRepositoryDomainBase<TestEntity>, ITestEntityCommandRepository
    {
        /// <summary>
        /// "TEST" is the same key that TestRole.Register passes for the FluentMigrator assembly.
        /// </summary>
        public override string ContainerKey => "TEST";

        public Task<List<TestEntity>> GetAll()
        {
            // Loads every row of the TestEntity mapping into a list in one query.
            return Session.Query<TestEntity>().ToListAsync();
        }

        public Task Delete(TestEntity entity)
        {
            return Session.DeleteAsync(entity);
        }

        public Task<List<TestEntity>> GetLockedByTransaction(string transactionId)
        {
            return base.GetByLockTransaction(transactionId);
        }
    }

    /// <summary>
    /// Adds no members beyond the base repository, and neither does TestEntity5CommandRepository.
    /// </summary>
    public class TestEntity2CommandRepository : NhCommandRepositoryDomainBase<TestEntity2>, ITestEntity2CommandRepository
    {
        public override string ContainerKey => "TEST";
    }

    public class TestEntity5CommandRepository : NhCommandRepositoryDomainBase<TestEntity5>, ITestEntity5CommandRepository
    {
        public override string ContainerKey => "TEST";
    }

    public class TestEntityMap : ClassMap<TestEntity>
    {
        public TestEntityMap()
        {
            OptimisticLock.None();
            Table("TestEntity");
            OptimisticLock.None();
            // With Assigned, the caller must set Id before saving, as the insert handler does with
            // input.Id or a new Guid.
            Id(x => x.Id).Column("Id").GeneratedBy.Assigned();
            Map(x => x.DataUtworzenia).Column("DataUtworzenia").Not.Nullable();
            Map(x => x.Atr1).Column("Atr1").Nullable();
            // Length(40) bounds the column, and a 36-character Guid string fits.
            Map(x => x.IdPodmiotWlascicielBiznesowy).Length(40).Column("IdPodmiotWlascicielBiznesowy").Not.Nullable();

            Map(x => x.LockTransactionDomainId).Column("LockTransactionDomainId").Nullable();
            Map(x => x.LockTransactionDate).Column("LockTransactionDate").Nullable();
            Map(x => x.LockTransactionId).Column("LockTransactionId").Nullable();
            Map(x => x.LockTransactionShadowCopy).Column("LockTransactionShadowCopy").Nullable();
        }
    }

    /// <summary>
    /// TestEntity2 and TestEntity5 are mapped as classes of their own, each with its own table
    /// holding every inherited column; explicit polymorphism keeps them out of TestEntity queries.
    /// </summary>
    internal class TestEntity2Map : ClassMap<TestEntity2>
    {
        public TestEntity2Map()
        {
            Table("TestEntity2");
            Polymorphism.Explicit();
            OptimisticLock.None();
            Id(x => x.Id).Column("Id").GeneratedBy.Assigned();
            Map(x => x.DataUtworzenia).Column("DataUtworzenia").Not.Nullable();
            Map(x => x.Atr1).Column("Atr1").Nullable();
            Map(x => x.IdPodmiotWlascicielBiznesowy).Length(40).Column("IdPodmiotWlascicielBiznesowy").Not.Nullable();
            Map(x => x.LockTransactionDomainId).Column("LockTransactionDomainId").Nullable();
            Map(x => x.LockTransactionDate).Column("LockTransactionDate").Nullable();
            Map(x => x.LockTransactionId).Column("LockTransactionId").Nullable();
            Map(x => x.LockTransactionShadowCopy).Column("LockTransactionShadowCopy").Nullable();
            Map(x => x.DataUtworzenia2).Column("DataUtworzenia2").Not.Nullable();
        }
    }

    /// <summary>
    /// The table repeats every inherited column, including DataUtworzenia2 from TestEntity2,
    /// because each class is mapped to a table of its own.
    /// </summary>
    internal class TestEntity5Map : ClassMap<TestEntity5>
    {
        public TestEntity5Map()
        {
            Table("TestEntity5");
            Polymorphism.Explicit();
            OptimisticLock.None();
            Id(x => x.Id).Column("Id").GeneratedBy.Assigned();
            Map(x => x.DataUtworzenia).Column("DataUtworzenia").Not.Nullable();
            Map(x => x.DataUtworzenia2).Column("DataUtworzenia2").Not.Nullable();
            Map(x => x.Atr1).Column("Atr1").Nullable();
            Map(x => x.IdPodmiotWlascicielBiznesowy).Length(40).Column("IdPodmiotWlascicielBiznesowy").Not.Nullable();
            Map(x => x.LockTransactionDomainId).Column("LockTransactionDomainId").Nullable();
            Map(x => x.LockTransactionDate).Column("LockTransactionDate").Nullable();
            Map(x => x.LockTransactionId).Column("LockTransactionId").Nullable();
            Map(x => x.LockTransactionShadowCopy).Column("LockTransactionShadowCopy").Nullable();
            Map(x => x.DataUtworzenia5).Column("DataUtworzenia5").Not.Nullable();
        }
    }
}
