/*
 * Fixes defaults for the generic view model base: the non-generic form takes an object request,
 * and the one-argument form uses bool as its second type argument.
 */
using System.Linq.Expressions;
using Acr.UserDialogs;
using MvvmCross.Commands;
using MvvmCross.ViewModels;
using Ixrono.App4Sales.Client.Models;
using Ixrono.MvvmcrossEx.Core.Extensions;
using Ixrono.MvvmcrossEx.Core.Interfaces;

// ReSharper disable once CheckNamespace
namespace Ixrono.App4Sales.Client.Core.ViewModels
{
    public abstract class A4SViewModelBase : A4SViewModelBase<object>
    {
        public override void Prepare(object parameter)
        {
        }
    }

    public abstract class A4SViewModelBase<TViewModelRequest> : A4SViewModelBase<TViewModelRequest, bool>
    {
    }
}
