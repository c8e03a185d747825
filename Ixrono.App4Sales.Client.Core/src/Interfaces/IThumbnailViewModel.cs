/*
 * Contract for view models that expose thumbnails and react when one is selected.
 */
using System.Collections.Generic;

namespace Ixrono.App4Sales.Client.Core.Interfaces
{
	public interface IThumbnailViewModel
	{
		List<string> Thumbnails { get; set; }
		void ThumbnailSelected(string url);
	}
}
