/*
 * Turns a calculation type string into a new IPriceCalculator. The two built-in constants pick the
 * threshold or step calculator directly. Any other value is read as a "TypeName,AssemblyName"
 * pair, loaded by reflection, checked to be a concrete IPriceCalculator and then created.
 */
using System.Globalization;
using NorbeVex.Billing.Model;

namespace NorbeVex.Billing.Services
{
    /// <summary>
    /// Bill line items price calculator factory to create the price calculators
    /// </summary>
    internal static class BillLineItemPriceCalculatorFactory
    {
        /// <summary>
        /// Gets the price calculator.
        /// </summary>
        /// <param name="calculationType">Type of the calculation.</param>
        /// <returns></returns>
        public static IPriceCalculator GetPriceCalculator(string calculationType)
        {
            switch (calculationType)
            {
                case BillingConstants.CalculationTypeConstants.ThresholdPricing:
                    return new ThresholdPricingCalculator();
                case BillingConstants.CalculationTypeConstants.StepPricing:
                    return new StepPricingCalculator();
            }
            // A value with more than one comma, such as one carrying Version or Culture parts,
            // splits into more than two parts and is rejected. For example, "My.Calc, MyAsm"
            // splits into two parts.
            string[] calculationTypes = calculationType.Split(',');
            if (calculationTypes.Length != 2)
            {
                throw new BillingException(string.Format(CultureInfo.InvariantCulture, "Price calculator type should be FullyQualifiedTypeName,AssemblyName Given: {0}", calculationType));
            }
            string classname = calculationTypes[0].Trim();
            // Passing true makes a missing type throw here instead of returning null, so the check
            // below never sees null.
            System.Type calculatorType = System.Type.GetType(classname + ", " + calculationTypes[1].Trim(), true);
            // Abstract types and interfaces are rejected because Activator cannot create them.
            if (!typeof(IPriceCalculator).IsAssignableFrom(calculatorType) || calculatorType.IsAbstract || calculatorType.IsInterface)
            {
                throw new BillingException(string.Format(CultureInfo.InvariantCulture, "Price calculator type should implement IPriceCalculator Given: {0}", calculationType));
            }
            // This needs a public parameterless constructor. Each call creates a new instance, so
            // per-call state such as StepPricingCalculator's usage dictionary is never shared
            // between callers.
            var value = (IPriceCalculator)System.Activator.CreateInstance(calculatorType);

            return value;
        }
    }
}
