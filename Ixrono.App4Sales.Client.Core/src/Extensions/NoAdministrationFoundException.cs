/*
 * An exception without message or data; only its type carries meaning.
 */
using System;

namespace Ixrono.App4Sales.Client.Core.Extensions
{
	public class NoAdministrationFoundException : Exception
	{
		public NoAdministrationFoundException ()
		{
		}
	}
}
