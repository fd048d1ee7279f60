/*
 * Declares a one-method contract for implementers that act on a DataViewConfigExpression.
 */
namespace NorbeVex.Configuration
{
    public interface IDataViewConfigurator
    {
        void Configure(DataViewConfigExpression dataViewConfiguration);
    }
}
