/*
 * Describes one check type and lazily keeps a single instance of it. The object that ran Validate
 * is therefore the same one later asked to Resolve, which the stateful checks rely on.
 */
namespace Obnevex.LibCDT.Validation;

public class ValidationInfo
{
    private IValidation? _instance;

    public Type Type { get; }
    public string Description { get; }
    public string RecommendedAction { get; }
    /// <summary>
    /// Copied from the attribute flag; it is not compared with the interfaces Type implements.
    /// </summary>
    public bool IsResolvable { get; }

    public ValidationInfo(Type type, string description, string recommendedAction, bool isResolvable)
    {
        Type = type;
        Description = description;
        RecommendedAction = recommendedAction;
        IsResolvable = isResolvable;
    }

    internal ValidationInfo(Type type, ValidationAttribute attribute) : this(type, attribute.Description,
        attribute.RecommendedAction, attribute.CanAutoResolve)
    {
    }

    public IValidation GetInstance()
    {
        // Needs a public parameterless constructor; a type that does not implement IValidation
        // throws on the cast.
        return _instance ??= (IValidation?)Activator.CreateInstance(Type) ??
                             throw new Exception("Could not create instance.");
    }

    /// <remarks>
    /// This method will fail if the validation is not resolvable.
    /// </remarks>
    public IResolvableValidation GetInstanceAsResolvable()
    {
        return (IResolvableValidation)GetInstance();
    }
}
