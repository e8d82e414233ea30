namespace WELRITO.ComplexRule
{
    /// <summary>
    /// Root of the link rules. The rules export themselves under this type and under the
    /// interfaces below ([Export(typeof(...))]); ComlpexRuleBase carries them all, so an export
    /// names a type the rule really is.
    /// </summary>
    public abstract class LinkRuleBase
    {
    }

    /// <summary>Export contract of a complex link rule.</summary>
    public interface IComplexRule
    {
    }

    /// <summary>Export contract of a complex link rule (the spelling some rules use).</summary>
    public interface IComlpexRuleBase
    {
    }

    /// <summary>Export contract of a complex link rule (the spelling some rules use).</summary>
    public interface IComplexRuleBase
    {
    }

    /// <summary>Export contract of a link rule.</summary>
    public interface IRule
    {
    }

    /// <summary>Export contract of a rule that serves other parts.</summary>
    public interface IComplexRuleService
    {
    }
}
