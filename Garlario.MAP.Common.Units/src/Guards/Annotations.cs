using System;

namespace Garlario.MAP.Common.Units.Guards
{
    /// <summary>
    /// Indicates that the marked method builds string by format pattern and (optional) arguments.
    /// Parameter, which contains format string, should be given in constructor. The format string
    /// should be in <see cref="string.Format(IFormatProvider,string,object[])"/>-like form.
    /// </summary>
    [AttributeUsage(AttributeTargets.Constructor | AttributeTargets.Method | AttributeTargets.Property | AttributeTargets.Delegate)]
    public sealed class StringFormatMethodAttribute : Attribute
    {
        /// <summary>
        /// Must name the parameter of the marked member that receives the format string.
        /// </summary>
        public StringFormatMethodAttribute([NotNull] string formatParameterName)
        {
            FormatParameterName = formatParameterName;
        }

        [NotNull] public string FormatParameterName { get; }
    }

    /// <summary>
    /// Indicates that the function argument should be a string literal and match one
    /// of the parameters of the caller function.
    /// For example, ReSharper annotates the parameter of <see cref="System.ArgumentNullException"/>.
    /// </summary>
    [AttributeUsage(AttributeTargets.Parameter | AttributeTargets.Field | AttributeTargets.Property, AllowMultiple = true)]
    public sealed class ValueProviderAttribute : Attribute
    {
        /// <summary>
        /// AllowMultiple is set, so several instances may be placed on one target, each carrying
        /// one name.
        /// </summary>
        public ValueProviderAttribute([NotNull] string name)
        {
            Name = name;
        }

        [NotNull] public string Name { get; }
    }

    /// <summary>
    /// Describes dependency between method input and output.
    ///
    /// Function Definition Table syntax:
    ///
    /// FDT      ::= FDTRow [;FDTRow]*
    /// FDTRow   ::= Input =&gt; Output | Output &lt;= Input
    /// Input    ::= ParameterName: Value [, Input]*
    /// Output   ::= [ParameterName: Value]* {halt|stop|void|nothing|Value}
    /// Value    ::= true | false | null | notnull | canbenull
    ///
    /// Examples:
    /// There is a method with the notnull returning, but parameter1 could be null (thus the notnull annotation is useless):
    /// <c>[ContractAnnotation("parameter1:notnull => notnull")]</c>.
    ///
    /// A method throws InvalidOperationException when it returns null:
    /// <c>[ContractAnnotation("=> null; => halt")]</c>.
    ///
    /// Notation for ref/out parameters:
    /// <c>[ContractAnnotation("=> true, result:notnull; => false, result:null")]</c>
    ///
    /// If your function uses the 'in' or 'ref' keyword, you should mention it.
    ///
    /// <c>[ContractAnnotation("parameter1:null in => void")]</c>
    ///
    /// <c>[ContractAnnotation("parameter2: null out => void")]</c>
    ///
    /// <c>[ContractAnnotation("parameter3: null ref => void")]</c>
    /// </summary>
    [AttributeUsage(AttributeTargets.Method, AllowMultiple = true)]
    public sealed class ContractAnnotationAttribute : Attribute
    {
        /// <summary>
        /// Shorthand that leaves ForceFullStates false.
        /// </summary>
        public ContractAnnotationAttribute([NotNull] string contract) :
            this(contract, false)
        {
        }

        /// <summary>
        /// Contract is expected in the table syntax described above, and it is stored unparsed.
        /// </summary>
        public ContractAnnotationAttribute([NotNull] string contract, bool forceFullStates)
        {
            Contract = contract;
            ForceFullStates = forceFullStates;
        }

        [NotNull]
        public string Contract { get; }

        public bool ForceFullStates { get; }
    }


    /// <summary>
    /// Indicates that the marked symbol is used implicitly (e.g. via reflection, in external library),
    /// so this symbol will not be marked as unused.
    /// </summary>
    [AttributeUsage(AttributeTargets.All)]
    public sealed class UsedImplicitlyAttribute : Attribute
    {
        /// <summary>
        /// The parameterless and single-argument constructors fill in the Default member of
        /// ImplicitUseKind or ImplicitUseTarget for whichever part is not given.
        /// </summary>
        public UsedImplicitlyAttribute()
            : this(ImplicitUseKind.Default, ImplicitUseTarget.Default)
        {
        }

        public UsedImplicitlyAttribute(ImplicitUseKind useKind)
            : this(useKind, ImplicitUseTarget.Default)
        {
        }

        public UsedImplicitlyAttribute(ImplicitUseTarget target)
            : this(ImplicitUseKind.Default, target)
        {
        }

        /// <summary>
        /// The other constructors all chain here, so this is the only place UseKind and Target are
        /// assigned.
        /// </summary>
        public UsedImplicitlyAttribute(ImplicitUseKind useKind, ImplicitUseTarget target)
        {
            UseKind = useKind;
            Target = target;
        }

        public ImplicitUseKind UseKind { get; }
        public ImplicitUseTarget Target { get; }
    }


    /// <summary>
    /// Should be used on attributes and causes ReSharper to not mark symbols marked with such attributes
    /// as unused (as well as by other usage inspections)
    /// </summary>
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.GenericParameter)]
    public sealed class MeansImplicitUseAttribute : Attribute
    {
        /// <summary>
        /// Follows the same defaulting chain as the UsedImplicitlyAttribute constructors.
        /// </summary>
        public MeansImplicitUseAttribute()
            : this(ImplicitUseKind.Default, ImplicitUseTarget.Default)
        {
        }

        public MeansImplicitUseAttribute(ImplicitUseKind useKind)
            : this(useKind, ImplicitUseTarget.Default)
        {
        }

        public MeansImplicitUseAttribute(ImplicitUseTarget target)
            : this(ImplicitUseKind.Default, target)
        {
        }

        public MeansImplicitUseAttribute(ImplicitUseKind useKind, ImplicitUseTarget target)
        {
            UseKind = useKind;
            Target = target;
        }

        /// <summary>
        /// The private setters leave both properties writable only from within this class.
        /// </summary>
        [UsedImplicitly] public ImplicitUseKind UseKind { get; private set; }

        [UsedImplicitly] public ImplicitUseTarget Target { get; private set; }
    }
}
