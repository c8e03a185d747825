/*
 * Declares the progress and error callbacks passed to synchronization updates.
 */
using System;
using Ixrono.App4Sales.Client.Core.Interfaces;
using Ixrono.App4Sales.Client.Models;
using Ixrono.App4Sales.Client.Models.Enums;
using Ixrono.MvvmcrossEx.Core;
using Ixrono.MvvmcrossEx.Interfaces;

namespace Ixrono.App4Sales.Client.Core.Services
{
	/// <summary>
	/// Both counts default to null, so a status can be reported without progress numbers.
	/// </summary>
	public delegate void UpdateCallback(SyncInfo syncInfo, SyncStatus status, int? currentCount = null, int? totalCount = null);
	public delegate void ErrorCallback(SyncInfo syncInfo, Exception exception);
}
