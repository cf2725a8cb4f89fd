/*
 * Contract that maps a caught exception onto one ManualDownloadError category.
 */
using System;

namespace Dorrivan.Libs.App.Manuals.Contracts
{
	public interface IManualDownloadErrorFactory
	{
		ManualDownloadError CreateForException(Exception exception);
	}
}
