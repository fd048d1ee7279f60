namespace NorbeVex.RestApiSDK.DomainModels
{
    // Types of BillingClient. The web application serves no billing endpoint, so no member of
    // these is sent or read.

    public class InvoiceDTO
    {
    }

    public class InvoiceSearchConditionDTO
    {
    }

    public class InvoiceSearchResultDTO
    {
    }

    public class BillStatisticsDTO
    {
    }

    public class BillStatisticsSearchConditionDTO
    {
    }
}
