namespace GroupCommServer
{
	using DotMSN;

	/// <summary>
	/// Signs the robot in to the messenger and hands its events to the group server.
	/// </summary>
	public class MSNProxy
	{
		private GroupServer groupServer;
		private Messenger messenger;

		public MSNProxy(GroupServer server)
		{
			groupServer=server;
		}

		public void StartMSNProxyServer()
		{
			messenger=new Messenger();
			messenger.ContactOnline+=new ContactHandler(groupServer.ContactOnline);
			messenger.ContactOffline+=new ContactHandler(groupServer.ContactOffline);
			messenger.MessageReceived+=new MessageHandler(groupServer.MessageReceived);
			messenger.FileReceived+=new FileHandler(groupServer.FileReceived);
			messenger.Connect(ServerConfig.MSNHost,ServerConfig.MSNPort);
		}

		public void StopMSNProxyServer()
		{
			messenger.CloseConnection();
		}
	}
}
