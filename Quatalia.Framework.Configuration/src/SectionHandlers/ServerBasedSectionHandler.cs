/*
 * Includes a configMap only when its hostname equals the host of the current HTTP request. When
 * there is no request, it throws HttpContextIsNotAvailableException with Catastrophic severity.
 */
using System;
using System.Web;
using Quatalia.Framework.Configuration.Exceptions;
using Quatalia.Framework.Configuration.SectionHandlers;
using Quatalia.Framework.Domain.Exceptions;

namespace Quatalia.Framework.Configuration.SectionHandlers
{
	[Serializable()]
	public class ServerBasedSectionHandler : AbstractSectionHandler
	{
		protected override bool ShouldProcessNode(string hostname)
		{
			bool retVal = false;
			HttpContext context = HttpContext.Current;
			if (IsContextAvailable(context))
			{
				// Host excludes the port, and the comparison is exact and case-sensitive.
				retVal = context.Request.Url.Host == hostname;
			}
			else
			{
				throw new HttpContextIsNotAvailableException(Severity.Catastrophic);
			}
			return retVal;
		}//end ShouldProcessNode

		private bool IsContextAvailable(HttpContext context)
		{
			bool retVal = (context == null) ? false : true;
			return retVal;
		}

	}
}
