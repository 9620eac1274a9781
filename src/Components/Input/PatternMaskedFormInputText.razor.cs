/*
 * Renders a labelled text input whose content is driven by a script-side pattern mask, and keeps
 * the unmasked string in sync with the form in both directions. After the first render that draws
 * the field, a mask object is created through JS interop, along with a .NET reference it can call
 * back on. The script reports edits through OnValueChanged, and OnParametersSetAsync pushes
 * outside changes back into it. The input has no value attribute, so the mask controls what is
 * displayed. DisposeAsync releases the script object and the .NET reference.
 */
using System.Text.Json;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.JSInterop;
using Zenlaria.Lms.App.LoanApplication.UI.Model;


namespace Zenlaria.Lms.App.LoanApplication.UI.Components.Input
{
    public class PatternMaskedFormInputText
        : FormInputBase<ApplicationField, string>, IAsyncDisposable
    {
        /// <summary>
        /// Inline keydown handler set on the input as an attribute. Ctrl combinations always pass;
        /// other keys pass only when their code is in the listed set.
        /// </summary>
        private const string PhoneSymbolsKeyFilter = "if (event.ctrlKey) return true; var charCode = event.which; if (event.shiftKey && charCode != 48 && charCode != 57) return false; return (charCode <= 32 || (charCode >= 48 && charCode <= 57) || (charCode >= 96 && charCode <= 105) || charCode==37 || charCode==39 || charCode == 40 || charCode == 41 || charCode == 45 || charCode == 127 || charCode == 189);";

        /// <summary>
        /// Both stay null until the mask is created; a non-null _interopThis is what prevents a
        /// second creation.
        /// </summary>
        private DotNetObjectReference<PatternMaskedFormInputText> _interopThis;
        private IJSObjectReference _patternInputMaskJS;

        [Inject]
        private IJSRuntime JSRuntime { get; set; }
        [Parameter]
        public string Placeholder { get; set; }
        [Parameter]
        public string MaskPattern { get; set; }
        [Parameter]
        public bool PhoneSymbolsOnly { get; set; }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            if (!FieldConfiguration.IsVisible)
            {
                return;
            }

            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", ContainerCssClass);

            builder.OpenElement(2, "label");
            builder.AddAttribute(3, "for", Id);
            builder.AddAttribute(4, "class", LabelCssClass);
            builder.OpenElement(5, "span");
            builder.AddContent(6, LabelText);
            builder.CloseElement();
            if (FieldConfiguration.IsRequired)
            {
                builder.AddMarkupContent(7, "<i class=\"fas fa-asterisk text-danger required-asterik\"></i>");
            }
            builder.CloseElement();

            builder.OpenElement(8, "input");
            // Added first, so the class, id, disabled and placeholder set after it override any
            // extra attributes with the same names.
            builder.AddMultipleAttributes(9, AdditionalAttributes);
            builder.AddAttribute(10, "class", InputCssClass);
            builder.AddAttribute(11, "id", Id);
            builder.AddAttribute(12, "disabled", IsDisabled);
            builder.AddAttribute(13, "placeholder", Placeholder);
            // Always rendered; the render that creates the mask removes it again when PhoneSymbolsOnly is false.
            builder.AddAttribute(14, "onkeydown", PhoneSymbolsKeyFilter);
            builder.CloseElement();

            builder.OpenComponent<ValidationMessage<string>>(15);
            builder.AddComponentParameter(16, "For", ValidationFor);
            builder.CloseComponent();

            builder.CloseElement();
        }

        protected override async Task OnAfterRenderAsync(bool firstRender)
        {
            await base.OnAfterRenderAsync(firstRender);

            // The script needs the element to exist, so it is only created after a render
            // in which the field was drawn.
            if (FieldConfiguration.IsVisible && _interopThis == null)
            {
                _interopThis = DotNetObjectReference.Create(this);
                // The global createPatternMask function receives the element id, the callback
                // reference and the pattern. It returns the mask object that later calls use.
                _patternInputMaskJS = await JSRuntime.InvokeAsync<IJSObjectReference>("createPatternMask", Id, _interopThis, MaskPattern);
                // Pushes a value that existed before the mask was created into the new mask.
                if (!string.IsNullOrEmpty(CurrentValueAsString))
                {
                    await _patternInputMaskJS.InvokeVoidAsync("setValue", CurrentValueAsString);
                }
                if (!PhoneSymbolsOnly)
                {
                    // Serialising the id as JSON yields a quoted, escaped script string literal
                    // for getElementById.
                    await JSRuntime.InvokeVoidAsync("eval", $"document.getElementById({JsonSerializer.Serialize(Id)}).onkeydown = null;");
                }
            }
        }

        protected override bool TryParseValueFromString(string value, out string result, out string validationErrorMessage)
        {
            // Every string is accepted unchanged, so this field never produces a parse error.
            result = value;
            validationErrorMessage = null;
            return true;
        }

        protected override async Task OnParametersSetAsync()
        {
            await base.OnParametersSetAsync();
            if (_patternInputMaskJS != null)
            {
                // Null is compared as empty, so a null value against an empty mask doesn't trigger
                // setValue on every parameter update.
                var expectedValue = CurrentValueAsString ?? string.Empty;
                var actualValue = await _patternInputMaskJS.InvokeAsync<string>("getValue");
                if (actualValue != expectedValue)
                {
                    await _patternInputMaskJS.InvokeVoidAsync("setValue", expectedValue);
                }
            }
        }

        [JSInvokable]
        public void OnValueChanged(string UnmaskedValue)
        {
            // Skipping equal values avoids a redundant assignment when the mask reports text the
            // component already holds.
            if (CurrentValueAsString != UnmaskedValue)
            {
                CurrentValueAsString = UnmaskedValue;
            }
        }

        public async ValueTask DisposeAsync()
        {
            // The script object is told to dispose before its reference is released, and the .NET
            // reference is released last. Nulling both makes a repeated call do nothing.
            if (_patternInputMaskJS != null)
            {
                await _patternInputMaskJS.InvokeVoidAsync("dispose");
                await _patternInputMaskJS.DisposeAsync();
                _patternInputMaskJS = null;
            }

            _interopThis?.Dispose();
            _interopThis = null;

        }
    }
}
