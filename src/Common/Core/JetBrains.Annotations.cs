using System;

namespace MicroCourse.Common;

public enum AssertionConditionType
{
    IS_TRUE = 0,

    IS_FALSE = 1,

    IS_NULL = 2,

    IS_NOT_NULL = 3,
}

[Flags]
public enum ImplicitUseKindFlags
{
    /// <summary>
    /// Default is 7 (1 | 2 | 4); InstantiatedNoFixedConstructorSignature (8) is not part of it.
    /// </summary>
    Default = Access | Assign | InstantiatedWithFixedConstructorSignature,

    /// <summary>
    /// Only entity marked with attribute considered used.
    /// </summary>
    Access = 1 << 0,

    /// <summary>
    /// Indicates implicit assignment to a member.
    /// </summary>
    Assign = 1 << 1,

    InstantiatedWithFixedConstructorSignature = 1 << 2,

    InstantiatedNoFixedConstructorSignature = 1 << 3,
}

[Flags]
public enum ImplicitUseTargetFlags
{
    Default = Itself,

    Itself = 1 << 0,

    /// <summary>
    /// Members of entity marked with attribute are considered used.
    /// </summary>
    Members = 1 << 1,

    /// <summary>
    /// WithMembers is 3, with both the Itself and Members bits set.
    /// </summary>
    WithMembers = Itself | Members,
}

[Flags]
public enum CollectionAccessType
{
    None = 0,

    Read = 1,

    ModifyExistingContent = 2,

    /// <summary>
    /// UpdatedContent is 6 and carries the ModifyExistingContent bit, so a flag test for
    /// ModifyExistingContent also matches UpdatedContent.
    /// </summary>
    UpdatedContent = ModifyExistingContent | 4
}

/// <summary>
/// Indicates that the value of the marked element could never be <c>null</c>.
/// </summary>
[AttributeUsage(AttributeTargets.Method | AttributeTargets.Parameter | AttributeTargets.Property | AttributeTargets.Delegate | AttributeTargets.Field)]
public sealed class NotNullAttribute : Attribute
{
}
