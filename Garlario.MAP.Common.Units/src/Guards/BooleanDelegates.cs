using System;

namespace Garlario.MAP.Common.Units.Guards
{
    /// <summary>
    /// Possible types of assertions
    /// </summary>
    public enum AssertionConditionType
    {
        /// <summary>
        /// Indicates that the marked value is required to be true
        /// </summary>
        IS_TRUE = 0,

        /// <summary>
        /// Indicates that the marked value is required to be false
        /// </summary>
        IS_FALSE = 1,

        /// <summary>
        /// Indicates that the marked value is required to be null
        /// </summary>
        IS_NULL = 2,

        /// <summary>
        /// Indicates that the marked value is required to be not null
        /// </summary>
        IS_NOT_NULL = 3,
    }

    /// <summary>
    /// How this symbol is accessed - whether it is being created or used
    /// </summary>
    /// <remarks>
    ///     To allow the empty array declaration, the explicit None option has to be defined, where all other values are bit flags so can not easily be specified .
    /// </remarks>
    [Flags]
    public enum CollectionAccessType
    {
        /// <summary>
        /// There is no current use of the collection.
        /// </summary>
        None = 0,

        /// <summary>
        /// The collection is having the items read.
        /// </summary>
        Read = 0x01,

        /// <summary>
        /// The collection is being populated or changed by existing items
        /// or the property setter is only having its setter called.
        /// </summary>
        ModifyExistingContent = 0x02,

        /// <summary>
        /// The collection content is being updated.
        /// </summary>
        UpdatedContent = ModifyExistingContent | 0x04,
    }

    /// <summary>
    /// Defines implicit use kinds for various code elements.
    /// </summary>
    [Flags]
    public enum ImplicitUseKind
    {
        /// <summary>
        /// Default in cases when <see cref="UsedImplicitlyAttribute"/> is used without specifying use kind.
        /// </summary>
        Default = Access | Assign | InstantiatedWithFixedConstructorSignature,

        /// <summary>
        /// Value of the code annotated with the attribute is being read or used.
        /// Implicit use.
        /// </summary>
        Access = 1,

        /// <summary>
        /// Value of the code annotated with the attribute is assigned. Implicit use.
        /// </summary>
        Assign = 2,

        /// <summary>
        /// The code annotated with the attribute is instantiated by a dependency
        /// injection framework, with a constructor with a fixed signature. Implicit use.
        /// </summary>
        InstantiatedWithFixedConstructorSignature = 4,

        /// <summary>
        /// The code annotated with the attribute is instantiated by a dependency
        /// injection framework, with a context sensitive signature. Implicit use.
        /// </summary>
        InstantiatedNoFixedConstructorSignature = 8,
    }

    /// <summary>
    /// Specify what is considered to be used implicitly when marked
    /// with <see cref="MeansImplicitUseAttribute"/>
    /// or <see cref="UsedImplicitlyAttribute"/>.
    /// </summary>
    [Flags]
    public enum ImplicitUseTarget
    {
        /// <summary>
        /// <see cref="ImplicitUseTarget.Itself"/>.
        /// </summary>
        Default = Itself,

        /// <summary>
        /// By default, the target as in itself is being used.
        /// </summary>
        Itself = 1,

        /// <summary>
        /// The members of a type are being used in addition to the type itself.
        /// </summary>
        /// <seealso cref="ImplicitUseTarget.Itself"/>
        Members = 2,

        /// <summary>
        /// Both, the members of a type as well as the type itself are being used.
        /// </summary>
        /// <seealso cref="ImplicitUseTarget.Itself"/>
        /// <seealso cref="ImplicitUseTarget.Members"/>
        WithMembers = Itself | Members,
    }
}
