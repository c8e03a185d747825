/*
 * Declares the synchronization contract: a settable result, Refresh, and full, plain and
 * settings-driven updates, each reporting progress through an UpdateCallback and failures through
 * an ErrorCallback.
 */
using System.Threading.Tasks;
using System.Net.Http;
using Acr.UserDialogs;
using Ixrono.MvvmcrossEx.Core;
using Ixrono.App4Sales.Client.Core;
using Ixrono.App4Sales.Client.Core.Settings;
using Ixrono.App4Sales.Client.Core.Services;
using Ixrono.App4Sales.Client.Models;
using Ixrono.App4Sales.Client.Models.Enums;

namespace Ixrono.App4Sales.Client.Core.Interfaces
{
	public interface ISynchronizationService
	{
		SynchronizationResult SynchronizationResult { get; set; }
		void Refresh();
		Task FullUpdate(UpdateCallback onUpdate, ErrorCallback onError);
		Task Update(UpdateCallback onUpdate, ErrorCallback onError);
		Task CustomUpdate(SynchronizationSettings settings, UpdateCallback onUpdate, ErrorCallback onError);
	}
}
