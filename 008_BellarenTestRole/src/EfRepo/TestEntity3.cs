/*
 * Entity with a string key, a creation date and an owner identifier, whose equality rests on its
 * key alone.
 */
using System;
using BELLAREN.Data.Core;
using BELLAREN.Data.Core;

namespace BellarenTestRole.EfRepo
{
    public class TestEntity3 : IDomain
    {
        private string _id;
        private DateTime _dataUtworzenia;
        private string _idPodmiotWlascicielBiznesowy;

        public TestEntity3()
        {
        }

        /// <summary>
        /// The hash mixes all three property values, so changing any of them moves the object's
        /// hash after it is stored in a hashed collection.
        /// </summary>
        public override int GetHashCode()
        {
            return HashCode.Combine(Id, DataUtworzenia, IdPodmiotWlascicielBiznesowy);
        }

        public override bool Equals(object obj)
        {
            if (obj == null)
                return false;

            // The as cast also accepts TestEntity4 and other subclasses, so a subclass instance
            // with the same Id compares equal.
            var other = obj as TestEntity3;

            if (other == null)
                return false;

            return Id == other.Id;
        }

        public virtual DateTime DataUtworzenia
        {
            get { return this._dataUtworzenia; }
            set
            {
                this._dataUtworzenia = value;
            }
        }

        public virtual string Id
        {
            get { return this._id; }
            set
            {
                this._id = value;
            }
        }

        public virtual string IdPodmiotWlascicielBiznesowy
        {
            get { return this._idPodmiotWlascicielBiznesowy; }
            set
            {
                this._idPodmiotWlascicielBiznesowy = value;
            }
        }
    }
}
