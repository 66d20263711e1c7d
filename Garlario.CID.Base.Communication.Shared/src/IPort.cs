/*
 * Contract for an openable port that sends FileData frames and notifies registered observers of
 * incoming data.
 */
using System;
using Garlario.CID.Base.Communication.Shared.Win32;

 namespace Garlario.CID.Base.Communication.Shared
{
    public interface IPort : IDisposable
	{
		ConnectionId Id { get; }
		void Send(FileData fileData);		
		void Register(IPortObserver observer);
		void Unregister(IPortObserver observer);
		void Close();
		void Open();
	}
}
