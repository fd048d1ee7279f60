using System;
using System.Windows;
using System.Windows.Data;

namespace NorbeVex.BusinessRules.UI
{
    /// <summary>
    /// Extensions for Windows.Data.Binding and related classes.
    /// </summary>
    public static class DataBindingExtensions
    {
        /// <summary>
        /// Creates a one-way binding to the specified source with the specified property path.
        /// </summary>
        /// <param name="bindingSource">The source object to bind to.</param>
        /// <param name="propertyPath">The property path on the source object to use for value binding.</param>
        /// <returns>A binding with the specified source and property path.</returns>
        public static Binding CreateOneWayBinding(this System.ComponentModel.INotifyPropertyChanged bindingSource, string propertyPath)
        {
            // Passing a null converter leaves Converter unset, so values pass through unconverted.
            return bindingSource.CreateOneWayBinding(propertyPath, null /*converter*/);
        }

        /// <summary>
        /// Creates a one-way binding to the specified source with the specified property path and converter.
        /// </summary>
        /// <param name="bindingSource">The source object to bind to.</param>
        /// <param name="propertyPath">The property peth on the source object to use for value binding.</param>
        /// <param name="converter">The value converter to use with the binding.</param>
        /// <returns>A binding with the specified source and property path, using the specified converter.</returns>
        public static Binding CreateOneWayBinding(this System.ComponentModel.INotifyPropertyChanged bindingSource, string propertyPath, IValueConverter converter)
        {
            // Mode is left at its default, which for a Silverlight Binding is OneWay; that is what
            // makes this binding one-way.
            return new Binding
            {
                Source = bindingSource,
                Path = new PropertyPath(propertyPath),
                Converter = converter
            };
        }

        /// <summary>
        /// Creates a shallow copy of the specified binding.
        /// </summary>
        /// <param name="binding">The binding to create a copy of.</param>
        /// <returns>A copy of the specified binding.</returns>
        /// <exception cref="System.ArgumentNullException">The specified binding is null.</exception>
        public static Binding CreateCopy(this Binding binding)
        {
            if (binding == null)
            {
                throw new ArgumentNullException("binding");
            }

            // Only the listed settings are carried over, and Converter, ConverterParameter and
            // Path are the same instances the original uses.
            Binding bindingCopy = new Binding
            {
                BindsDirectlyToSource = binding.BindsDirectlyToSource,
                Converter = binding.Converter,
                ConverterParameter = binding.ConverterParameter,
                ConverterCulture = binding.ConverterCulture,
                Mode = binding.Mode,
                NotifyOnValidationError = binding.NotifyOnValidationError,
                Path = binding.Path,
                UpdateSourceTrigger = binding.UpdateSourceTrigger,
                ValidatesOnExceptions = binding.ValidatesOnExceptions
            };

            // A binding accepts only one source kind among ElementName, RelativeSource and Source.
            // The copy takes whichever the original used, checked in this order.
            if (binding.ElementName != null)
            {
                bindingCopy.ElementName = binding.ElementName;
            }
            else if (binding.RelativeSource != null)
            {
                bindingCopy.RelativeSource = binding.RelativeSource;
            }
            else
            {
                // Copied even when null, so the copy then resolves against the DataContext just as
                // the original does.
                bindingCopy.Source = binding.Source;
            }

            return bindingCopy;
        }
    }
}
