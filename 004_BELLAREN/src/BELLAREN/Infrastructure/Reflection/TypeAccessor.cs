using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using FastMember;

namespace BELLAREN.Infrastructure.Reflection
{
    /// <summary>
    ///     Provides by-member-name access to objects; intended to be a safe subset of FastMember.
    /// </summary>
    public sealed class TypeAccessor
    {
        /// <summary>
        /// Accessors are cached per type, with separate caches for public-only and non-public views
        /// so the two never mix.
        /// </summary>
        private static readonly ConcurrentDictionary<Type, TypeAccessor> SafeAccessors = new();
        private static readonly ConcurrentDictionary<Type, TypeAccessor> UnsafeAccessors = new();

        private readonly FastMember.TypeAccessor accessor;

        private readonly Dictionary<Type, AccessorMember[]> membersByType;

        private TypeAccessor(FastMember.TypeAccessor accessor)
        {
            this.accessor = accessor;
            // Members are grouped by their declared type once, so type queries afterwards are
            // dictionary lookups.
            membersByType = createMembersByTypeMap(accessor);
        }

        /// <summary>
        /// Exact type match only: members declared as a base type or an interface are not grouped
        /// under the derived type.
        /// </summary>
        private static Dictionary<Type, AccessorMember[]> createMembersByTypeMap(FastMember.TypeAccessor accessor)
        {
            return accessor
                .GetMembers()
                .Select(m => new AccessorMember(m))
                .GroupBy(m => m.Type)
                .ToDictionary(group => group.Key, group => group.ToArray());
        }

        /// <summary>
        ///     Get or set the value of a named property on an instance
        /// </summary>
        public object this[object target, string name]
        {
            get => accessor[target, name];
            set => accessor[target, name] = value;
        }

        /// <summary>
        ///     Create a <see cref="TypeAccessor" /> based on a <see cref="Type" />. Equivalent to
        ///     <code>TypeAccessor.Create (type, false)</code>.
        /// </summary>
        public static TypeAccessor Create(Type type)
        {
            return Create(type, false);
        }

        /// <summary>
        ///     Create a <see cref="TypeAccessor" /> based on a <see cref="Type" />
        /// </summary>
        /// <param name="type">The <see cref="Type" /> of the object that will be accessed.</param>
        /// <param name="allowNonPublicAccessors">
        ///     should non-public members be included in the
        ///     accessed view?
        /// </param>
        /// <exception cref="System.ArgumentNullException">'type' cannot be null</exception>
        public static TypeAccessor Create(Type type, bool allowNonPublicAccessors)
        {
            // GetOrAdd may run the factory more than once under contention, but only one accessor
            // is kept per type.
            return allowNonPublicAccessors
                ? UnsafeAccessors.GetOrAdd(type, t => new TypeAccessor(FastMember.TypeAccessor.Create(t, true)))
                : SafeAccessors.GetOrAdd(type, t => new TypeAccessor(FastMember.TypeAccessor.Create(t)));
        }

        /// <summary>
        ///     Create a new instance via a parameterless constructor, or null if that is not supported
        /// </summary>
        public object CreateNew()
        {
            // Returns null instead of throwing when the type has no usable parameterless
            // constructor.
            return !accessor.CreateNewSupported ? null : accessor.CreateNew();
        }

        /// <summary>
        ///     Get the member with the given name, or null if there is none
        /// </summary>
        public AccessorMember? GetMember(string memberName)
        {
            // Scans all members on every call; SingleOrDefault throws if more than one member
            // shares the name.
            var member = accessor.GetMembers().SingleOrDefault(m => m.Name == memberName);

            return member == null ? null : new AccessorMember(member);
        }

        /// <summary>
        ///     Has the accessor complied info about this type
        /// </summary>
        /// <param name="type">The type query for member availability</param>
        public bool HasAnyMembersOfType(Type type)
        {
            // True only if some member is declared with exactly this type.
            return membersByType.ContainsKey(type);
        }

        /// <summary>
        ///     Has the accessor complied info about this type
        /// </summary>
        /// <param name="types">The list of the type to query for member availability</param>
        public bool HasAnyMembersOfType(IList<Type> types)
        {
            // Empty type list gives false.
            return membersByType.Any(it => types.Contains(it.Key));
        }

        /// <summary>
        ///     Returns a <see cref="IEnumerable{AccessorMember}" /> of the supported members of the specific type
        /// </summary>
        public IEnumerable<AccessorMember> GetMembersOfType(Type type)
        {
            // An unknown type yields an empty sequence, never null.
            if (!membersByType.TryGetValue(type, out var members))
            {
                return Array.Empty<AccessorMember>();
            }

            return members;
        }

        /// <summary>
        ///     Returns a <see cref="IEnumerable{AccessorMember}" /> of the supported members of the specific types
        /// </summary>
        public IEnumerable<AccessorMember> GetMembersOfType(ICollection<Type> types)
        {
            // Lazily evaluated; each result group appears once per matching dictionary key, in
            // dictionary order.
            return membersByType
                .Where(it => types.Contains(it.Key))
                .SelectMany(it => it.Value);
        }
    }
}
