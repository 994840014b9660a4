using System;
using FastMember;

namespace BELLAREN.Infrastructure.Reflection
{
    /// <summary>
    ///     Represents a member (property / field); intended to be a safe subset
    ///     of <see cref="Member" />
    /// </summary>
    public readonly struct AccessorMember
    {
        /// <summary>
        /// Only name, type and read/write flags are exposed from the wrapped member.
        /// </summary>
        private readonly Member member;

        /// <summary>
        ///     Create a new <see cref="AccessorMember" /> instance based on a <see cref="Member" />
        /// </summary>
        public AccessorMember(Member member)
        {
            // The member is stored as given; a null member makes every property throw when it is
            // read.
            this.member = member;
        }

        /// <summary>
        ///     Gets the name of the member
        /// </summary>
        public string Name => member.Name;

        /// <summary>
        ///     Can this member be written?
        /// </summary>
        public bool CanWrite => member.CanWrite;

        /// <summary>
        ///     Can this member be read?
        /// </summary>
        public bool CanRead => member.CanRead;

        /// <summary>
        ///     The <see cref="System.Type" /> of the member
        /// </summary>
        public Type Type => member.Type;
    }
}
