/*
 * Defines a serializable BaseException subclass carrying a message and, optionally, a causing
 * exception.
 */
using System;
using NorbeVex.Library.Exceptions;

namespace NorbeVex.ServiceContracts.ProductAnalytics
{
	[Serializable]
    public class ProductAnalyticsException : BaseException
	{
		public ProductAnalyticsException(string message) : base(message){}
		public ProductAnalyticsException(string message, Exception ex) : base(message, ex){}
	}
}
