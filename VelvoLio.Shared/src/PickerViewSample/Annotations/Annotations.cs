using System;

namespace PickerViewSample.Annotations
{
    /// <summary>
    /// Members are bit flags and may be combined with bitwise OR.
    /// </summary>
    [Flags]
    public enum ImplicitUseKindFlags
    {
        /// <summary>
        /// Default combines access, assignment and fixed-signature instantiation, so its value is
        /// 7.
        /// </summary>
        Default = Access | Assign | InstantiatedWithFixedConstructorSignature,

        /// <summary>Only entity marked with attribute considered used</summary>
        Access = 1,

        /// <summary>Indicates implicit assignment to a member</summary>
        Assign = 2,

        /// <summary>
        /// Indicates implicit instantiation of a type with fixed constructor signature. That means any unused constructor
        /// parameters won't be reported as such.
        /// </summary>
        InstantiatedWithFixedConstructorSignature = 4,

        /// <summary>Indicates implicit instantiation of a type</summary>
        InstantiatedNoFixedConstructorSignature = 8,
    }

    [Flags]
    public enum ImplicitUseTargetFlags
    {
        /// <summary>
        /// Default is the same value as Itself, 1.
        /// </summary>
        Default = Itself,
        Itself = 1,
        Members = 2,
        /// <summary>
        /// WithMembers is 3, covering the type and its members.
        /// </summary>
        WithMembers = Itself | Members
    }

    public enum AssertionConditionType
    {
        /// <summary>Indicates that the marked parameter should be evaluated to
        /// true</summary>
        IS_TRUE = 0,

        /// <summary>Indicates that the marked parameter should be evaluated to
        /// false</summary>
        IS_FALSE = 1,

        /// <summary>Indicates that the marked parameter should be evaluated to
        /// null value</summary>
        IS_NULL = 2,

        /// <summary>Indicates that the marked parameter should be evaluated to
        /// not null value</summary>
        IS_NOT_NULL = 3,
    }

    [Flags]
    public enum CollectionAccessType
    {
        None = 0,
        Read = 1,
        ModifyExistingContent = 2,
        /// <summary>
        /// UpdatedContent is 6, so it also carries the ModifyExistingContent bit.
        /// </summary>
        UpdatedContent = ModifyExistingContent | 4,
    }
}
