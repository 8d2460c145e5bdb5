using System;
using System.Diagnostics;
using System.IO;
using System.Net.Sockets;
using System.Reflection;
using System.Text;
using GroupCommServer;
using Xunit;

namespace GroupCommServer.Tests
{
	/// <summary>
	/// Starts the service as mono-service does, on a fresh database made from commdata.sql and the
	/// settings of this project's App.config, and stops it after the tests.
	/// </summary>
	public class ServiceFixture : IDisposable
	{
		private GroupCommService service=new GroupCommService();

		public ServiceFixture()
		{
			string dir=Path.GetDirectoryName(typeof(Utils).Assembly.Location);
			File.Delete(Path.Combine(dir,"commdata.mdb"));
			ProcessStartInfo sqlite=new ProcessStartInfo("sqlite3","commdata.mdb \".read commdata.sql\"");
			sqlite.WorkingDirectory=dir;
			sqlite.UseShellExecute=false;
			Process.Start(sqlite).WaitForExit();
			if(!EventLog.SourceExists("GroupCommService"))
				EventLog.CreateEventSource("GroupCommService","Application");
			call("OnStart",new object[]{new string[0]});
		}

		public void Dispose()
		{
			call("OnStop",new object[0]);
		}

		private void call(string name,object[] args)
		{
			typeof(GroupCommService).GetMethod(name,BindingFlags.NonPublic|BindingFlags.Instance).Invoke(service,args);
		}
	}

	[CollectionDefinition("service")]
	public class ServiceCollection : ICollectionFixture<ServiceFixture>
	{
	}

	/// <summary>
	/// A member on a line connection to the robot; signing in waits for the greeting.
	/// </summary>
	public class Member : IDisposable
	{
		private TcpClient client;
		private StreamReader reader;
		private StreamWriter writer;
		private string seen="";

		public Member(string signIn)
		{
			client=new TcpClient(ServerConfig.MSNHost,ServerConfig.MSNPort);
			client.ReceiveTimeout=10000;
			reader=new StreamReader(client.GetStream(),Encoding.UTF8);
			writer=new StreamWriter(client.GetStream(),new UTF8Encoding(false));
			writer.AutoFlush=true;
			Say(signIn);
			Expect(Utils.getConstStr(Utils.ConstStringType.ROOT_RETURN_POSITION)+"\r\n"+Utils.getConstStr(Utils.ConstStringType.MAIN_MENU));
		}

		public void Say(string line)
		{
			writer.Write(line+"\n");
		}

		public string Expect(Utils.ConstStringType text)
		{
			return Expect(Utils.getConstStr(text));
		}

		/// <summary>
		/// Reads until the text comes, and gives what came before it.
		/// </summary>
		public string Expect(string text)
		{
			int at;
			char[] buffer=new char[65536];
			while((at=seen.IndexOf(text))<0)
			{
				int count=reader.Read(buffer,0,buffer.Length);
				Assert.True(count>0,"closed before: "+text);
				seen+=new string(buffer,0,count);
			}
			string before=seen.Substring(0,at);
			seen=seen.Substring(at+text.Length);
			return before;
		}

		public void Dispose()
		{
			client.Close();
		}
	}
}
