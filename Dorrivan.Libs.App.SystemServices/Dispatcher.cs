/*
 * Queues an action to run on the UI thread through Xamarin.Forms; Dispatch returns without waiting
 * for the action to run.
 */
using Dorrivan.Libs.App.SystemServices.Contracts;
using System;
using Xamarin.Forms;
using IDispatcher = Dorrivan.Libs.App.SystemServices.Contracts.IDispatcher;

namespace Dorrivan.Libs.App.SystemServices
{
    public class Dispatcher : IDispatcher
    {
        public Dispatcher()
        {
        }

        public void Dispatch(Action actionToRunOnMainThread)
        {
            Device.BeginInvokeOnMainThread(actionToRunOnMainThread);
        }
    }
}
