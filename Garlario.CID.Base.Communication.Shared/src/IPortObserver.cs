/*
 * Callbacks a port uses to deliver received bytes and raised exceptions.
 */
using System;

namespace Garlario.CID.Base.Communication.Shared
{
    public interface IPortObserver
	{
		void OnDataReceived(IPort sender, byte[] message, uint length);

		void OnExceptionOccurred(IPort sender, Exception exception);
	}
}
