<%@ Page Language="C#" Inherits="NorbeVex.View.CelloViewPage<NorbeVex.Billing.Model.Invoice>" %>
<html><head runat="server"><title>Invoice</title></head>
<body><% Html.RenderPartial("InvoiceDetails", Model); %></body></html>
