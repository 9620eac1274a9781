using FluentValidation;
using FluentValidation.Results;
using Microsoft.Extensions.Localization;
using Zenlaria.Lms.App.LoanApplication.UI.Model;

namespace Zenlaria.Lms.App.LoanApplication.UI.Core.Validation;

public static class Validation_Extensions
{
    /// <summary>
    /// Throws when the key is missing or holds another type; the rules that call it therefore fail
    /// loudly rather than skip when the configuration is absent.
    /// </summary>
    public static TConfiguration GetConfigurationFromContext<TData, TConfiguration>(this ValidationContext<TData> self, string configurationContextKey = "SectionConfiguration")
        where TConfiguration : class
    {
        var x = new object();
        if (self.RootContextData.TryGetValue(configurationContextKey, out x) == false)
        {
            throw new Exception($"{configurationContextKey} is not in the current context");
        }

        // A stored null fails this type test, so the null check below cannot be reached by a
        // missing value.
        if ((x is TConfiguration) == false)
        {
            throw new Exception($"{configurationContextKey} in the current context is not of type {typeof(TConfiguration).Name}");
        }

        var configuration = x as TConfiguration;
        if (configuration == null)
        {
            throw new Exception("Configuration should not be null");
        }

        return configuration;
    }

    /// <summary>
    /// Add condition method to process this rule baesd on a configuration saved in the context
    /// </summary>
    /// <param name="rule">Rule</param>
    /// <param name="configurationPredicate">Function to read the configuration flag off the configuration in the context</param>
    /// <param name="configurationContextKey">configuration key to search for in root context, default = SectionConfiguration </param>
    /// <param name="applyConditionTo">flag to apply to currentrule</param>
    /// <typeparam name="T">Object type in the rule</typeparam>
    /// <typeparam name="TProperty">Type of the validation rule</typeparam>
    /// <typeparam name="TConfiguration">Configuration being passed in the RootContextData</typeparam>
    /// <returns>This rule to continue the builder pattern</returns>
    /// <exception cref="Exception">Configuration has not been properly set in the context</exception>
    public static IRuleBuilderOptions<T, TProperty> WhenSectionConfiguration<T, TProperty, TConfiguration>(
        this IRuleBuilderOptions<T, TProperty> rule,
        Func<TConfiguration, bool> configurationPredicate,
        string configurationContextKey = "SectionConfiguration",
        ApplyConditionTo applyConditionTo = ApplyConditionTo.AllValidators)
        where TConfiguration : class
    {
        // The predicate runs on each validation, so changing the configuration through AddData
        // changes which rules apply without rebuilding the validator.
        return rule.When((item, context) =>
        {
            var configurationValue = context.GetConfigurationFromContext<T, TConfiguration>(configurationContextKey);
            return configurationPredicate(configurationValue);
        }, applyConditionTo);
    }

    /// <summary>
    /// Only apply validation when the configured application field is required
    /// </summary>
    /// <param name="rule"></param>
    /// <param name="configurationFieldFactory"></param>
    /// <param name="configurationContextKey"></param>
    /// <param name="applyConditionTo"></param>
    /// <typeparam name="T">Type of the model</typeparam>
    /// <typeparam name="TProperty">Field that is being set by the configuration</typeparam>
    /// <typeparam name="TConfiguration">the configuration record to pass</typeparam>
    /// <returns></returns>
    /// <exception cref="Exception"></exception>
    public static IRuleBuilderOptions<T, TProperty> WhenApplicationFieldIsRequired<T, TProperty, TConfiguration>(
        this IRuleBuilderOptions<T, TProperty> rule,
        Func<TConfiguration, ApplicationField> configurationFieldFactory,
        string configurationContextKey = "SectionConfiguration",
        ApplyConditionTo applyConditionTo = ApplyConditionTo.AllValidators)
        where TConfiguration : class
    {
        return rule.When((item, context) =>
        {
            var configurationValue = context.GetConfigurationFromContext<T, TConfiguration>(configurationContextKey);
            var configurationField = configurationFieldFactory(configurationValue);

            // Only the Required visibility enables the rule; every other visibility skips it.
            return configurationField.Visibility == ApplicationFieldVisibility.Required;            
        }, applyConditionTo);
    }

    /// <summary>
    /// Set the error message for a validator based on the record in the validation context
    /// </summary>
    /// <param name="rule">The rule to set a message on</param>
    /// <param name="resource">The localized resource to get the messages from</param>
    /// <param name="resourceKey">Key to get message back</param>
    /// <typeparam name="T">The type of the object passed in the validation context</typeparam>
    /// <typeparam name="TProperty">The type of the object being validated</typeparam>
    /// <returns></returns>
    public static IRuleBuilderOptions<T, TProperty> WithResourceMessage<T, TProperty>(
        this IRuleBuilderOptions<T, TProperty> rule,
        IStringLocalizer resource,
        string resourceKey)
    {
        // The message is looked up once when the rule is built, so it uses the culture active at
        // that time, not at validation time.
        var msg = resource[resourceKey];        
        return rule.WithMessage(msg);
    }
    public static IRuleBuilderOptions<T, TProperty> WithResourceMessage<T, TProperty>(
        this IRuleBuilderOptions<T, TProperty> rule,
        IStringLocalizer resource,
        string resourceKey, params string[] tokens)
    {
        var formatString = resource[resourceKey];
        // Tokens fill numbered placeholders, e.g. "Must be {0} digits" with "9" gives "Must be 9
        // digits"; a placeholder beyond the tokens supplied throws a FormatException.
        var msg = string.Format(formatString, tokens);
        return rule.WithMessage(msg);
    }

    /// <summary>
    /// If a field is required, check to make sure it has a value before validating the rest of the rule; otherwise, do not apply this rule
    /// </summary>
    /// <param name="rule">validation rule check</param>
    /// <typeparam name="T">Type of the entity receiving the check</typeparam>
    /// <typeparam name="TProperty">The object we're checking</typeparam>
    /// <typeparam name="TConfiguration">The type of the configuration record passed in the RootContextData</typeparam>
    /// <returns>A validation rule to apply</returns>
    public static IRuleBuilderOptions<T, TProperty> HasValueWhenApplicationFieldRequired<T, TProperty, TConfiguration>(
        this IRuleBuilder<T, TProperty> rule,
        Func<TConfiguration, ApplicationField> configurationFieldFactory,
        string configurationContextKey = "SectionConfiguration")
        where TConfiguration : class
    {
        return rule.Must((data, value, context) =>
        {
            var configurationValue = context.GetConfigurationFromContext<T, TConfiguration>(configurationContextKey);
            // When the field is not required, any value passes, including null.
            if (configurationFieldFactory(configurationValue).IsRequired == false)
            {
                return true;
            }

            if (value == null)
            {
                return false;
            }

            // Strings must hold a non-whitespace character; other non-null values, including zero,
            // count as present.
            if (value is string)
            {
                return string.IsNullOrWhiteSpace(value as string) == false;
            }

            return true;
        });
    }

    public static IRuleBuilderOptions<T, string> LengthOrEmpty<T>(this IRuleBuilder<T, string> rule, uint length)
    {
        // Blank or whitespace text passes; otherwise the length must equal exactly, so with length
        // 4 "1234" passes and "123" fails.
        return rule.Must((val) => string.IsNullOrWhiteSpace(val) || val.Length == length);
    }

    public static IRuleBuilderOptions<T, string> Only<T>(this IRuleBuilder<T, string> rule, string pattern)
    {
        var validator = rule.Matches(pattern);
        return validator;
    }

    public static IRuleBuilderOptions<T, string> OnlyNumbers<T>(this IRuleBuilder<T, string> rule)
    {
        // The star allows the empty string; use a separate rule when a value is needed.
        var validator = rule.Matches(@"^[0-9]*$");

        return validator;
    }

    public static IRuleBuilderOptions<T, string> OnlyCharacters<T>(this IRuleBuilder<T, string> rule)
    {
        var validator = rule.Matches("^[a-zA-Z]*$");

        return validator;
    }

    public static IRuleBuilderOptions<T, string> ValidName<T>(this IRuleBuilder<T, string> rule)
    {
        // Letters, hyphens, whitespace and apostrophes only, so "O'Neil-Smith" passes and digits
        // fail; empty also passes.
        var validator = rule.Matches(@"^[a-zA-Z-\s']*$");

        return validator;
    }
}
