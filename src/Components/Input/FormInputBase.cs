using System;
using System.Linq.Expressions;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Zenlaria.Lms.App.LoanApplication.UI.Model;

namespace Zenlaria.Lms.App.LoanApplication.UI.Components.Input
{
    /// <summary>
    /// Every derived input reads FieldConfiguration during render and in LabelText, so it must not
    /// be null.
    /// </summary>
    public abstract class FormInputBase<TFieldType, TValueType> : InputBase<TValueType>
        where TFieldType : ApplicationField
    {
        string _labelText;

        /// <summary>
        /// Setting this object will force all input elements to take the id of this field.
        /// </summary>
        [Parameter]
        public string Id { get; set; }

        /// <summary>
        /// Spcial object that will configure how the field will display. It is mandatory to pass
        /// an instance of this object.
        /// </summary>
        [Parameter]
        public TFieldType FieldConfiguration { get; set; }

        /// <summary>
        /// Will force the input to show up greayed out and disallow interaction.
        /// Special note, Select screens will appear t be greayed out even if this is false.
        /// </summary>
        [Parameter]
        public bool IsDisabled { get; set; }

        /// <summary>
        /// Passes to the htmlAttriubutes but was specifically declared for typing purposes. This forces
        /// the area where the error text appears consistantly.
        /// </summary>
        [Parameter]
        public Expression<Func<TValueType>> ValidationFor { get; set; }

        /// <summary>
        /// If nothing set it will try to return the label from the <param>FieldConfiguration</param>.
        /// </summary>
        [Parameter]
        public string LabelText
        {
            // Both null and empty fall back to FieldConfiguration.Label, so passing "" cannot
            // clear the label.
            get
            {
                if (string.IsNullOrEmpty(_labelText))
                    return FieldConfiguration.Label;

                return _labelText;
            }
            set
            {
                _labelText = value;
            }
        }
        
        /// <summary>
        /// Observes the current status of the field. This will tell the context of the field. ie. If it is modified, isvalid,
        /// or need validated this property will know it up front. Can be used to programtically style the input objects.
        /// Usually it is used on the parent of the input object.
        /// </summary>
        public virtual string ContainerCssClass
            => "col " + (EditContext?.FieldCssClass(FieldIdentifier) ?? string.Empty);
        

        /// <summary>
        /// Uses the same state class as the container, so the label carries the modified, valid and
        /// invalid styling in step with the input.
        /// </summary>
        public string LabelCssClass
        {
            get {
                // Without a cascading EditContext no state class is added, and the result is just
                // "form-label ".
                var valid = EditContext?.FieldCssClass(FieldIdentifier) ?? string.Empty;
                return  "form-label " + valid;
            }
        }

        /// <summary>
        /// Observes the current status of the field. This will tell the context of the field. ie. If it is modified, isvalid,
        /// or need validated this property will know it up front. Can be used to programtically style the input objects.
        /// </summary>
        public virtual string InputCssClass 
        {
            get {
                // FieldCssClass returns the EditContext's state classes for this field, such as
                // modified plus valid or invalid.
                var valid = EditContext?.FieldCssClass(FieldIdentifier) ?? string.Empty;
                return "form-control " + valid;
            }
        }
    }
}
