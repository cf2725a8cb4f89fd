/*
 * Contract that gives the manuals list file name for a locale.
 */
using Dorrivan.Libs.App.Globalization.Contracts;

namespace Dorrivan.Libs.App.Manuals.Contracts
{
	public interface IManualsListFileNameProvider
	{
		string GetFileName(Locale locale);
	}
}
