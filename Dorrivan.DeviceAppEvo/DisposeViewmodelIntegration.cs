/*
 * Disposes an IDisposable view model whenever the base class unsubscribes it, such as on unload.
 * There are no events to subscribe.
 */
using System;
using Xamarin.Forms;
using Dorrivan.DeviceAppEvo.MVVM;
using Dorrivan.Libs.App.Core;
using Dorrivan.Libs.App.Extensions;

namespace Dorrivan.DeviceAppEvo
{
    internal class DisposeViewmodelIntegration : Integration<IDisposable>
    {
        protected override void SubscribeEvents(IDisposable viewModel)
        {
        }

        protected override void UnsubscribeEvents(IDisposable viewModel)
        {
            viewModel.Dispose();
        }
    }
}
