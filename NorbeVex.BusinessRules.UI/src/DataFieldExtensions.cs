using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace NorbeVex.BusinessRules.UI
{
    /// <summary>
    /// Extensions for DataField.
    /// </summary>
    public static class DataFieldExtensions
    {
        /// <summary>
        /// Replaces the default TextBox in the content of the specified field with the new specified control.
        /// </summary>
        /// <param name="field">The DataField object whose default TextBox will be replaced.</param>
        /// <param name="newControl">The new control that should replace the default on the field.</param>
        /// <param name="dataBindingProperty">The data-bound property of to bind from the default binding to on the new control.</param>
        /// <exception cref="System.ArgumentNullException">The specified data field is null, the specified new control is null, or the specified data-bound property is null.</exception>
        /// <exception cref="System.NullReferenceException">The specified data field's control is a TextBox whose binding information is null.</exception>
        public static void ReplaceTextBox(this DataField field, FrameworkElement newControl, DependencyProperty dataBindingProperty)
        {
            // The no-op action leaves the copied binding unchanged.
            ReplaceTextBox(field, newControl, dataBindingProperty, (b) => { });
        }

        /// <summary>
        /// Replaces the default TextBox in the content of the specified field with the new specified control.
        /// </summary>
        /// <param name="field">The DataField object whose default TextBox will be replaced.</param>
        /// <param name="newControl">The new control that should replace the default on the field.</param>
        /// <param name="dataBindingProperty">The data-bound property of to bind from the default binding to on the new control.</param>
        /// <param name="bindingSetupFunction">A function that configures the binding used for the new control, directly after the binding is created.</param>
        /// <exception cref="System.ArgumentNullException">The specified data field is null, the specified new control is null, or the specified data-bound property is null.</exception>
        /// <exception cref="System.NullReferenceException">The specified data field's control is a TextBox whose binding information is null.</exception>
        public static void ReplaceTextBox(this DataField field, FrameworkElement newControl, DependencyProperty dataBindingProperty, Action<Binding> bindingSetupFunction)
        {
            if (field == null)
            {
                throw new ArgumentNullException("field");
            }

            if (newControl == null)
            {
                throw new ArgumentNullException("newControl");
            }

            // The content must carry a binding on TextBox.TextProperty, or ParentBinding is read
            // on null and throws. The binding is copied because one already in use by the TextBox
            // cannot be altered by the setup action.
            Binding parentBinding = field.Content.GetBindingExpression(TextBox.TextProperty).ParentBinding.CreateCopy();

            // A null action is allowed, and the copy is then used as it is.
            if (bindingSetupFunction != null)
            {
                bindingSetupFunction(parentBinding);
            }

            // The binding is attached before the swap, so the new control holds the bound value as
            // soon as it becomes the content.
            newControl.SetBinding(dataBindingProperty, parentBinding);
            // The old TextBox is dropped together with its binding, so the field's value is now
            // read and written only through newControl.
            field.Content = newControl;
        }
    }
}
