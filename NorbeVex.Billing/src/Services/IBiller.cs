/*
 * Declares the internal contract that turns a BillModel into an Invoice.
 */
using NorbeVex.Billing.Model;

namespace NorbeVex.Billing.Services
{
    interface IBiller
    {
        NorbeVex.Billing.Model.Invoice Generate(BillModel model);
    }
}
