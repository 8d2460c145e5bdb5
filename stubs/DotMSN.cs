// Stand-in for the DotMSN messenger library and the MSN network: only the members that the program
// calls. The robot listens on a TCP address; each member connects with a line client such as nc.
// The first line is the sign-in, "mail" or "mail display name"; every later line is a message, and a
// line "FILE <name> <base64>" is a file transfer.
using System;
using System.Collections;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace DotMSN
{
	public delegate void ContactHandler(Contact contact);
	public delegate void MessageHandler(Contact contact,string text);
	public delegate void FileHandler(Contact contact,string name,byte[] data);

	public class Messenger
	{
		public event ContactHandler ContactOnline;
		public event ContactHandler ContactOffline;
		public event MessageHandler MessageReceived;
		public event FileHandler FileReceived;

		private TcpListener listener;
		private ArrayList contacts=new ArrayList();

		public void Connect(string host,int port)
		{
			listener=new TcpListener(IPAddress.Parse(host),port);
			listener.Start();
			Thread thread=new Thread(new ThreadStart(accept));
			thread.IsBackground=true;
			thread.Start();
		}

		public void CloseConnection()
		{
			listener.Stop();
			lock(this)
			{
				foreach(Contact contact in contacts)
					contact.Close();
			}
		}

		private void accept()
		{
			try
			{
				while(true)
				{
					Thread thread=new Thread(new ParameterizedThreadStart(serve));
					thread.IsBackground=true;
					thread.Start(listener.AcceptTcpClient());
				}
			}
			catch(SocketException)
			{
				// The listener was stopped.
			}
		}

		/// <summary>
		/// Reads one member's lines. Events are raised one at a time under one lock, like one
		/// messenger event loop.
		/// </summary>
		private void serve(object state)
		{
			TcpClient client=(TcpClient)state;
			Contact contact=null;
			try
			{
				StreamReader reader=new StreamReader(client.GetStream(),Encoding.UTF8);
				string line=reader.ReadLine();
				if(line==null)
					return;
				contact=new Contact(client,line.Trim());
				lock(this)
				{
					contacts.Add(contact);
					ContactOnline(contact);
				}
				while((line=reader.ReadLine())!=null)
				{
					string[] parts=line.Split(' ');
					lock(this)
					{
						if(parts.Length==3 && parts[0].Equals("FILE"))
							FileReceived(contact,parts[1],Convert.FromBase64String(parts[2]));
						else
							MessageReceived(contact,line);
					}
				}
			}
			catch(Exception e)
			{
				Console.Error.WriteLine(e);
			}
			finally
			{
				client.Close();
				if(contact!=null)
				{
					lock(this)
					{
						contact.Online=false;
						contacts.Remove(contact);
						ContactOffline(contact);
					}
				}
			}
		}
	}

	public class Contact
	{
		public string Mail,Name;
		public bool Online;
		private TcpClient client;
		private StreamWriter writer;

		internal Contact(TcpClient tcpClient,string signIn)
		{
			client=tcpClient;
			writer=new StreamWriter(client.GetStream(),new UTF8Encoding(false));
			writer.AutoFlush=true;
			int space=signIn.IndexOf(' ');
			Mail=space<0?signIn:signIn.Substring(0,space);
			Name=space<0?signIn:signIn.Substring(space+1);
			Online=true;
		}

		public void SendMessage(string text)
		{
			write(text);
		}

		public void SendFile(string name,byte[] data)
		{
			write("FILE "+name+" "+Convert.ToBase64String(data));
		}

		private void write(string line)
		{
			try
			{
				lock(writer)
					writer.Write(line+"\r\n");
			}
			catch(Exception)
			{
				// The member has gone; its ContactOffline follows.
			}
		}

		internal void Close()
		{
			client.Close();
		}
	}
}
