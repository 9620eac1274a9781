using System;
using System.Collections.Generic;
using FluentValidation;
using FluentValidation.Results;

using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.RenderTree;

using System.Linq;

namespace Zenlaria.Lms.App.LoanApplication.UI.Core.Validation;

public class FluentValidationChangedEventArgs : EventArgs
{
    public required FieldIdentifier[] Fields { get; set; }
}

public interface IFluentValidationContext
{
    event EventHandler<FluentValidationChangedEventArgs>? OnValidationStateChanged;
    Task<bool> Validate(object model);
    Task<bool> ValidateField(FieldIdentifier field);
    void PopulateMessageStore(ValidationMessageStore store);
    void AddData(string key, object value);

}

/// <summary>
/// Holds messages per field apart from the Blazor message store, which is rebuilt from this
/// dictionary on each PopulateMessageStore.
/// </summary>
public class FluentValidationContext<TModelType> : IFluentValidationContext
{
    /// <summary>
    /// Event fired when the validation state has changed
    /// </summary>
    public event EventHandler<FluentValidationChangedEventArgs>? OnValidationStateChanged;

    private readonly IServiceProvider serviceProvider;
    private readonly IValidator<TModelType> validator;
    private readonly Dictionary<string, object> data;
    private readonly Dictionary<FieldIdentifier, HashSet<string>> messages;

    public FluentValidationContext(IServiceProvider serviceProvider, IValidator<TModelType> validator)
    {
        this.serviceProvider = serviceProvider ?? throw new ArgumentNullException(nameof(serviceProvider));
        this.validator = validator ?? throw new ArgumentNullException(nameof(validator));
        this.data = new Dictionary<string, object>();
        this.messages = new Dictionary<FieldIdentifier, HashSet<string>>();
    }

    /// <summary>
    /// Validate the model
    /// </summary>
    /// <param name="model">Model to validate</param>
    /// <returns>True if it passes all validation rules</returns>
    public async Task<bool> Validate(object model)
    {
        var context = new ValidationContext<object>(model);
        PopulateValidationContext(context);
        var result = await validator.ValidateAsync(context);

        // Fields that had errors before are kept in the event so the page can clear marks on
        // fields that are now valid.
        var eventFields = new HashSet<FieldIdentifier>();
        foreach (var item in messages)
        {
            eventFields.Add(item.Key);
        }

        ClearMessages();

        foreach (var failure in result.Errors)
        {
            // The failure's property name becomes the field name, so consent failures such as
            // "Consents[7]" map to their own identifiers.
            var f = new FieldIdentifier(model, failure.PropertyName);
            eventFields.Add(f);
            AddMessage(f, failure.ErrorMessage);
        }

        OnValidationStateChanged?.Invoke(this, new FluentValidationChangedEventArgs()
        {
            Fields = eventFields.ToArray()
        });

        return result.IsValid;
    }

    /// <summary>
    /// Validate a single field on the model
    /// </summary>
    /// <param name="field">Field to validate</param>
    /// <returns>True, if the entire model is still valid (regardless of the specific field validation result)</returns>
    public async Task<bool> ValidateField(FieldIdentifier field)
    {
        // Fields of nested or other models are not validated here and count as valid.
        if ((field.Model is TModelType) == false)
        {
            return true;
        }

        var chain = new FluentValidation.Internal.PropertyChain();
        // The selector limits the run to rules on this member name, so the result reflects only
        // this field, not the whole model.
        var selector = new FluentValidation.Internal.MemberNameValidatorSelector(new[] { field.FieldName });
        var context = new ValidationContext<object>(field.Model, chain, selector);
        PopulateValidationContext(context);

        var result = await validator.ValidateAsync(context);
        // Empties the field's set but keeps the key, so the field still appears with no messages.
        ClearMessagesByField(field);
        var eventFields = new HashSet<FieldIdentifier> { field };
        foreach (var key in messages.Keys.Where(k => ReferenceEquals(k.Model, field.Model) && k.FieldName.StartsWith(field.FieldName + "[", StringComparison.Ordinal)).ToList())
        {
            ClearMessagesByField(key);
            eventFields.Add(key);
        }
        foreach (var item in result.Errors)
        {
            // Each failure goes to the field named by its property name, so failures whose
            // property name carries a document suffix map to their own identifiers.
            var f = string.IsNullOrEmpty(item.PropertyName) ? field : new FieldIdentifier(field.Model, item.PropertyName);
            eventFields.Add(f);
            AddMessage(f, item.ErrorMessage);
        }

        OnValidationStateChanged?.Invoke(this, new FluentValidationChangedEventArgs()
        {
            Fields = eventFields.ToArray()
        });

        return result.IsValid;
    }    

    /// <summary>
    /// Indicate there is an error with a specific field validation rule
    /// </summary>
    /// <param name="field">Field that has the error</param>
    /// <param name="message">Error message to display</param>
    public void AddMessage(FieldIdentifier field, string message)
    {
        HashSet<string>? arr = null;
        // Messages are a set, so the same text added twice for a field shows once.
        messages.TryGetValue(field, out arr);

        if (arr == null)
        {
            arr = new HashSet<string>();
            messages[field] = arr;
        }

        arr.Add(message);
    }

    /// <summary>
    /// Clear errors for all fields
    /// </summary>
    public void ClearMessages()
    {
        this.messages.Clear();
    }

    /// <summary>
    /// Clear errors for a specific field
    /// </summary>
    /// <param name="field">Field to clear errors for</param>
    public void ClearMessagesByField(FieldIdentifier field)
    {
        HashSet<string>? arr = null;
        messages.TryGetValue(field, out arr);

        if (arr != null)
        {
            arr.Clear();
        }
    }

    /// <summary>
    /// Populate messages into message store
    /// </summary>
    /// <param name="store">to repopulate</param>
    public void PopulateMessageStore(ValidationMessageStore store)
    {
        // The store is cleared first so messages removed here also disappear from the page.
        store.Clear();
        foreach (var msg in this.messages)
        {
            foreach (var item in msg.Value)
            {
                store.Add(msg.Key, item);
            }
        }
    }

    public void AddData(string key, object value)
    {
        this.data[key] = value;
    }

    private void PopulateValidationContext(IValidationContext context)
    {
        // Always set before the caller's data, so an AddData entry with the same key replaces it.
        context.RootContextData["_FV_ServiceProvider"] = this.serviceProvider;
        foreach (var item in this.data)
        {
            context.RootContextData[item.Key] = item.Value;
        }
    }
}

public class FluentValidator : ComponentBase, IDisposable
{
    /// <summary>
    /// Contains the validation messages
    /// </summary>
    private ValidationMessageStore? messages;

    [Parameter] public IFluentValidationContext ValidationContext { get; set; } = null!;

    /// <summary>
    /// Provides the instance of the <see cref="EditContext" /> instance we belong to, which was supplied as a cascading parameter
    /// </summary>
    [CascadingParameter]
    private EditContext EditContext { get; set; } = default!;

    private bool isDisposed;

    /// <summary>
    /// Dispose
    /// </summary>
    public void Dispose()
    {
        if (isDisposed)
        {
            return;
        }

        isDisposed = true;

        EditContext.OnValidationRequested -= HandleValidationRequested;
        EditContext.OnFieldChanged -= FieldChanged;
        ValidationContext.OnValidationStateChanged -= ValidationStateChanged;
    }

    protected override void OnInitialized()
    {
        if (this.EditContext is null)
        {
            // The message names DataAnnotationsValidator, though this component is
            // FluentValidator.
            throw new InvalidOperationException($"{nameof(DataAnnotationsValidator)} requires a cascading parameter of type {nameof(EditContext)}. For example, you can use {nameof(DataAnnotationsValidator)} inside an {nameof(EditForm)}.");
        }

        if (this.ValidationContext == null)
        {
            throw new Exception("no");
        }

        // Replaces the form's CSS provider so invalid inputs get the error classes from
        // ValidationFieldCssClassProvider.
        var cssClassProvider = new ValidationFieldCssClassProvider();
        this.EditContext.SetFieldCssClassProvider(cssClassProvider);

        messages = new ValidationMessageStore(EditContext);

        // Handlers are removed in Dispose; the isDisposed flag keeps a second Dispose from
        // unsubscribing twice.
        EditContext.OnValidationRequested += HandleValidationRequested!;
        EditContext.OnFieldChanged += FieldChanged!;

        ValidationContext.OnValidationStateChanged += ValidationStateChanged!;
    }

    /// <summary>
    /// Validation state changed returned from Fluent Validation library, so notify listeners
    /// </summary>
    /// <param name="sender">Entity that raised event</param>
    /// <param name="e">Parameters for all the fields that have been updated</param>
    private void ValidationStateChanged(object sender, FluentValidationChangedEventArgs e)
    {
        // Raised by Validate and ValidateField, so the store and page refresh after every run.
        ValidationContext.PopulateMessageStore(messages!);
        this.EditContext.NotifyValidationStateChanged();
    }

    /// <summary>
    /// Validation request fired by form post, validate all fields
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="args"></param>
    private async void HandleValidationRequested(object sender, ValidationRequestedEventArgs args)
    {
        // The messages are copied again after the await because the event handler may have run
        // before the form re-renders.
        await ValidationContext.Validate(EditContext.Model);
        this.ValidationContext.PopulateMessageStore(messages!);
    }

    /// <summary>
    /// Value changed for a specific field, so only validate that field
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="args"></param>
    private async void FieldChanged(object sender, FieldChangedEventArgs args)
    {
        var needsSignal = false;
        try
        {
            // The field is marked before validation starts and unmarked in finally, so an
            // exception in validation still clears the mark.
            EditContext.MarkIsValidating(args.FieldIdentifier);
            var x = this.ValidationContext.ValidateField(args.FieldIdentifier);
            // Checked before awaiting: if validation finished synchronously the state-changed
            // event already refreshed the page, and only a pending task needs a second
            // notification.
            needsSignal = !x.IsCompleted;
            await x;
            this.ValidationContext.PopulateMessageStore(messages!);
        }
        finally
        {
            EditContext.MarkIsNotValidating(args.FieldIdentifier);
        }

        if (needsSignal)
        {
            this.EditContext.NotifyValidationStateChanged();
        }
    }

    [Parameter(CaptureUnmatchedValues = true)]
    public Dictionary<string, object> ValidationContextData { get; set; } = new();
}
