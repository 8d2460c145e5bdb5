namespace GroupCommServer
{
	using System;
	using System.Collections;
	using System.Data.OleDb;
	using System.IO;
	using DotMSN;

	/// <summary>
	/// Answers the members' lines. A command that waits for more input stays in TableStore.Commands
	/// under the member's mail until its State is back to COMMAND_READY.
	/// </summary>
	public class GroupServer
	{
		private static GroupServer instance;

		private static Utils.ConstStringType[] helpTexts={Utils.ConstStringType.HELP_LIST,Utils.ConstStringType.HELP_CHAT,
			Utils.ConstStringType.HELP_NOFITY,Utils.ConstStringType.HELP_MSG_MENU,Utils.ConstStringType.HELP_DOC_MENU};
		private static Command.CommandState[] helpStates={Command.CommandState.HELP_LIST,Command.CommandState.HELP_CHAT,
			Command.CommandState.HELP_NOTIFY,Command.CommandState.HELP_MSG_MENU,Command.CommandState.HELP_DOC_MENU};

		// The keys of the board's and the folder's views that ask a question, the question and the
		// state that waits for its answer.
		private static string[] msgKeys={"a","d","s"};
		private static Utils.ConstStringType[] msgQuestions={Utils.ConstStringType.MSG_ADD_INPUT_INFO,
			Utils.ConstStringType.MSG_DEL_INPUT_INFO,Utils.ConstStringType.DOC_ADD_INPUT_KEYWORD};
		private static Command.CommandState[] msgStates={Command.CommandState.MSG_NEW,Command.CommandState.MSG_DEL,
			Command.CommandState.MSG_SEARCH_INPUT};
		private static string[] docKeys={"down","a","d","s"};
		private static Utils.ConstStringType[] docQuestions={Utils.ConstStringType.DOC_VIEW_INPUTE,Utils.ConstStringType.DOC_ADD_FILE,
			Utils.ConstStringType.DOC_DEL_INPUTE,Utils.ConstStringType.DOC_ADD_INPUT_KEYWORD};
		private static Command.CommandState[] docStates={Command.CommandState.DOC_DOWN,Command.CommandState.DOC_NEW_1_FILE_UPLOAD,
			Command.CommandState.DOC_DEL,Command.CommandState.DOC_SEARCH_INPUT};

		private const int DOC_PAGE_SIZE=5;

		public static GroupServer getInstance()
		{
			if(instance==null)
				instance=new GroupServer();
			return instance;
		}

		private GroupServer()
		{
			TableStore.Commands=new Hashtable();
			TableStore.Contacts=new Hashtable();
			TableStore.ChatContacts=new Hashtable();
			Directory.CreateDirectory(Utils.FileStoreDir);
		}

		/// <summary>
		/// A sign-in starts at the root, also where an earlier connection of the same mail is not yet
		/// seen closed.
		/// </summary>
		public void ContactOnline(Contact contact)
		{
			if(TableStore.Contacts[contact.Mail]!=null)
				ContactOffline((Contact)TableStore.Contacts[contact.Mail]);
			TableStore.Contacts[contact.Mail]=contact;
			send(contact,Utils.ConstStringType.ROOT_RETURN_POSITION,Utils.ConstStringType.MAIN_MENU);
		}

		/// <summary>
		/// Only the newest connection of a mail holds its command and its place in the chat room.
		/// </summary>
		public void ContactOffline(Contact contact)
		{
			if(TableStore.Contacts[contact.Mail]!=contact)
				return;
			TableStore.Commands.Remove(contact.Mail);
			TableStore.ChatContacts.Remove(contact.Mail);
		}

		public void MessageReceived(Contact contact,string text)
		{
			Command cmd=Command.getCommand(TableStore.Commands[contact.Mail],contact,text);
			switch(cmd.Type)
			{
				case Command.CommandType.TYPE_HELP:
					help(cmd);
					break;
				case Command.CommandType.TYPE_LIST:
					list(cmd);
					break;
				case Command.CommandType.TYPE_NOTIFY:
					notify(cmd);
					break;
				case Command.CommandType.TYPE_CHAT:
					chat(cmd);
					break;
				case Command.CommandType.TYPE_MSG:
					msg(cmd);
					break;
				case Command.CommandType.TYPE_DOC:
					doc(cmd);
					break;
				default:
					send(contact,Utils.ConstStringType.COMMAND_UNKNOW,Utils.ConstStringType.ROOT_TIP);
					break;
			}
			if(cmd.State==Command.CommandState.COMMAND_READY)
				TableStore.Commands.Remove(contact.Mail);
			else
				TableStore.Commands[contact.Mail]=cmd;
		}

		/// <summary>
		/// Only the folder's upload step takes a file; it is stored under a name made unique with a
		/// random number.
		/// </summary>
		public void FileReceived(Contact contact,string name,byte[] data)
		{
			Command cmd=(Command)TableStore.Commands[contact.Mail];
			if(cmd==null || cmd.State!=Command.CommandState.DOC_NEW_1_FILE_UPLOAD)
			{
				send(contact,Utils.ConstStringType.COMMAND_UNKNOW,Utils.ConstStringType.ROOT_TIP);
				return;
			}
			if(data.Length>ServerConfig.MaxFileSize)
			{
				send(contact,Utils.ConstStringType.DOC_ADD_FILE_TOO_LARGE);
				return;
			}
			DocItem item=new DocItem();
			do
				item.FileName=Utils.randomNum(1000000)+"_"+name;
			while(File.Exists(Utils.FileStoreDir+item.FileName));
			File.WriteAllBytes(Utils.FileStoreDir+item.FileName,data);
			cmd.RetObject1=item;
			ask(cmd,Command.CommandState.DOC_NEW_2_TITLE,Utils.ConstStringType.DOC_ADD_INPUT_TITLE);
		}

		private void help(Command cmd)
		{
			string key=cmd.Parameter1.Trim().ToLower();
			int item=Utils.toInt(key,0);
			if(key.Equals("b"))
				leave(cmd);
			else if(item>=1 && item<=helpTexts.Length)
			{
				cmd.State=helpStates[item-1];
				send(cmd.Sender,helpTexts[item-1],Utils.ConstStringType.HELP_ITEM_TIP);
			}
			else
			{
				cmd.State=Command.CommandState.HELP_ROOT_MENU;
				send(cmd.Sender,Utils.ConstStringType.HELP_TITLE,Utils.ConstStringType.HELP_ROOT_POSITION,
					Utils.ConstStringType.HELP_MENU,Utils.ConstStringType.HELP_ROOT_TIP);
			}
		}

		private void list(Command cmd)
		{
			string text="";
			foreach(Contact member in TableStore.Contacts.Values)
				text+=member.Name+" "+member.Mail+" "+(member.Online?"online":"offline")+"\r\n";
			cmd.Sender.SendMessage(text);
		}

		/// <summary>
		/// The text after the order, or else the next line, goes to every other online member.
		/// </summary>
		private void notify(Command cmd)
		{
			string text=cmd.State==Command.CommandState.COMMAND_READY?cmd.Data1:cmd.Parameter1;
			if(text.Equals(""))
			{
				ask(cmd,Command.CommandState.NOTIFY,Utils.ConstStringType.NOTIFY_INPUT_INFO);
				return;
			}
			foreach(Contact member in othersOnline(cmd.Sender))
				member.SendMessage(Utils.getConstStr(Utils.ConstStringType.NOTIFY_RETURN_TITLE,cmd.Sender.Name)+text);
			send(cmd.Sender,Utils.ConstStringType.NOTIFY_SUCESSED_POSITION);
			cmd.State=Command.CommandState.COMMAND_READY;
		}

		/// <summary>
		/// Each member of the room holds a command in state CHAT with the option in RetInt1 and the
		/// opener in RetObject1. Under option 1 only the opener leaves, and takes everyone with it.
		/// </summary>
		private void chat(Command cmd)
		{
			string key=cmd.Parameter1.Trim().ToLower();
			Contact sender=cmd.Sender;
			switch(cmd.State)
			{
				case Command.CommandState.COMMAND_READY:
					ask(cmd,Command.CommandState.CHAT_OPTION_ONLINE,Utils.ConstStringType.CHAT_OPTION_SELECT);
					break;
				case Command.CommandState.CHAT_OPTION_ONLINE:
					if(!key.Equals("1") && !key.Equals("2"))
					{
						send(sender,Utils.ConstStringType.CHAT_OPTION_SELECT);
						break;
					}
					ArrayList members=othersOnline(sender);
					if(members.Count==0)
					{
						send(sender,Utils.ConstStringType.CHAT_NO_OTHER_ONLINE);
						cmd.State=Command.CommandState.COMMAND_READY;
						break;
					}
					members.Add(sender);
					foreach(Contact member in members)
					{
						Command entry=member==sender?cmd:new Command(member,"chat");
						entry.State=Command.CommandState.CHAT;
						entry.RetInt1=Utils.toInt(key,1);
						entry.RetObject1=sender;
						TableStore.Commands[member.Mail]=entry;
						TableStore.ChatContacts[member.Mail]=member;
						if(member!=sender)
							send(member,Utils.ConstStringType.CONTACT_JOINED_WELCOME_MSG);
					}
					break;
				case Command.CommandState.CHAT:
					Contact opener=(Contact)cmd.RetObject1;
					if(!key.Equals("b") || (cmd.RetInt1==1 && !opener.Mail.Equals(sender.Mail)))
					{
						foreach(Contact member in TableStore.ChatContacts.Values)
							if(member!=sender)
								member.SendMessage(sender.Name+": "+cmd.Parameter1);
						break;
					}
					ArrayList leaving=cmd.RetInt1==1?new ArrayList(TableStore.ChatContacts.Values):new ArrayList();
					leaving.Add(sender);
					foreach(Contact member in leaving)
					{
						TableStore.ChatContacts.Remove(member.Mail);
						TableStore.Commands.Remove(member.Mail);
						if(member!=sender)
							send(member,Utils.ConstStringType.ROOT_TIP);
					}
					leave(cmd);
					break;
			}
		}

		/// <summary>
		/// The board shows one message at a time, newest first: RetInt1 is its position and
		/// RetString the search words.
		/// </summary>
		private void msg(Command cmd)
		{
			string key=cmd.Parameter1.Trim().ToLower();
			switch(cmd.State)
			{
				case Command.CommandState.MSG_VIEW:
				case Command.CommandState.MSG_SEARCH_VIEW:
					if(askFor(cmd,key,msgKeys,msgQuestions,msgStates) || !move(cmd,key))
						return;
					break;
				case Command.CommandState.MSG_NEW:
					if(run("INSERT INTO Msg (Sender,Content,PostDate) VALUES (?,?,?)",null,cmd.Sender.Name,cmd.Parameter1,DateTime.Now))
						send(cmd.Sender,Utils.ConstStringType.MSG_ADD_SUCEED_INFO);
					else
						send(cmd.Sender,Utils.ConstStringType.MSG_ADD_FAILED_INFO);
					break;
				case Command.CommandState.MSG_DEL:
					ArrayList present=msgPage(cmd);
					if(key.Equals("y") && present.Count>0 && run("DELETE FROM Msg WHERE ID=?",null,((object[])present[0])[0]))
						send(cmd.Sender,Utils.ConstStringType.MSG_DEL_SUCEED_INFO);
					else
						send(cmd.Sender,Utils.ConstStringType.MSG_DEL_FAILED_INFO);
					break;
				case Command.CommandState.MSG_SEARCH_INPUT:
					cmd.RetString=cmd.Parameter1;
					cmd.RetInt1=0;
					break;
			}
			string text="";
			foreach(object[] row in msgPage(cmd))
				text+=row[1]+" "+row[2]+"\r\n"+row[3]+"\r\n";
			cmd.State=cmd.RetString.Equals("")?Command.CommandState.MSG_VIEW:Command.CommandState.MSG_SEARCH_VIEW;
			cmd.Sender.SendMessage(text+Utils.getConstStr(isAdmin(cmd.Sender)?Utils.ConstStringType.MSG_ROOT_TIP_ADMIN:Utils.ConstStringType.MSG_ROOT_TIP));
		}

		/// <summary>
		/// The folder shows pages of five documents: RetInt1 is the page, RetString the search words
		/// and RetObject1 the DocItem being filled.
		/// </summary>
		private void doc(Command cmd)
		{
			string key=cmd.Parameter1.Trim().ToLower();
			DocItem item=(DocItem)cmd.RetObject1;
			switch(cmd.State)
			{
				case Command.CommandState.DOC_VIEW:
				case Command.CommandState.DOC_SEARCH_VIEW:
					if(askFor(cmd,key,docKeys,docQuestions,docStates) || !move(cmd,key))
						return;
					break;
				case Command.CommandState.DOC_DOWN:
				case Command.CommandState.DOC_DEL:
					if(key.Equals("b"))
						break;
					object[] row=null;
					foreach(object[] onPage in docPage(cmd))
						if(onPage[0].ToString().Equals(key))
							row=onPage;
					if(row==null)
					{
						send(cmd.Sender,cmd.State==Command.CommandState.DOC_DOWN?Utils.ConstStringType.DOC_VIEW_NOT_EXIST_RE_INPUT:Utils.ConstStringType.DOC_DEL_NOT_EXIST_RE_INPUT);
						return;
					}
					string path=Utils.FileStoreDir+row[5];
					if(cmd.State==Command.CommandState.DOC_DEL)
					{
						if(run("DELETE FROM Doc WHERE ID=?",null,row[0]))
						{
							File.Delete(path);
							send(cmd.Sender,Utils.ConstStringType.DOC_DEL_SUCCESS);
						}
						else
							send(cmd.Sender,Utils.ConstStringType.DOC_DEL_FAILED);
					}
					else if(File.Exists(path))
					{
						cmd.Sender.SendFile(row[5].ToString(),File.ReadAllBytes(path));
						send(cmd.Sender,Utils.ConstStringType.DOC_VIEW_SUCCESS);
					}
					else
						send(cmd.Sender,Utils.ConstStringType.DOC_VIEW_FAILED);
					break;
				case Command.CommandState.DOC_NEW_1_FILE_UPLOAD:
					if(!key.Equals("b"))
					{
						send(cmd.Sender,Utils.ConstStringType.DOC_ADD_FILE);
						return;
					}
					break;
				case Command.CommandState.DOC_NEW_2_TITLE:
					item.Title=cmd.Parameter1;
					ask(cmd,Command.CommandState.DOC_NEW_3_CONTENT,Utils.ConstStringType.DOC_ADD_INPUT_CONTENT);
					return;
				case Command.CommandState.DOC_NEW_3_CONTENT:
					item.Content=cmd.Parameter1;
					ask(cmd,Command.CommandState.DOC_NEW_4_KEYWORD,Utils.ConstStringType.DOC_ADD_INPUT_KEYWORD);
					return;
				case Command.CommandState.DOC_NEW_4_KEYWORD:
					item.KeyWord=cmd.Parameter1;
					ask(cmd,Command.CommandState.DOC_NEW_5_TYPE,Utils.ConstStringType.DOC_ADD_INPUT_TYPE);
					return;
				case Command.CommandState.DOC_NEW_5_TYPE:
					item.DocType=cmd.Parameter1;
					if(run("INSERT INTO Doc (Title,Content,KeyWord,DocType,FileName,Sender,PostDate) VALUES (?,?,?,?,?,?,?)",null,
						item.Title,item.Content,item.KeyWord,item.DocType,item.FileName,cmd.Sender.Name,DateTime.Now))
						send(cmd.Sender,Utils.ConstStringType.DOC_ADD_SUCCESS);
					else
						send(cmd.Sender,Utils.ConstStringType.DOC_ADD_FAILED);
					break;
				case Command.CommandState.DOC_SEARCH_INPUT:
					cmd.RetString=cmd.Parameter1;
					cmd.RetInt1=0;
					break;
			}
			string text="";
			foreach(object[] row in docPage(cmd))
				text+="["+row[0]+"] "+row[1]+" ("+row[2]+") "+row[3]+"\r\n"+row[4]+"\r\n";
			cmd.State=cmd.RetString.Equals("")?Command.CommandState.DOC_VIEW:Command.CommandState.DOC_SEARCH_VIEW;
			cmd.Sender.SendMessage(text+Utils.getConstStr(isAdmin(cmd.Sender)?Utils.ConstStringType.DOC_ROOT_TIP_ADMIN:Utils.ConstStringType.DOC_ROOT_TIP));
		}

		/// <summary>
		/// The present message, as a page of one row: ID, Sender, PostDate, Content.
		/// </summary>
		private ArrayList msgPage(Command cmd)
		{
			return page(cmd,1,"SELECT ID,Sender,PostDate,Content FROM Msg WHERE Content LIKE ? ORDER BY ID DESC",1);
		}

		/// <summary>
		/// The present page of documents whose title, description, keywords or type hold the search
		/// words: ID, Title, DocType, KeyWord, Content, FileName.
		/// </summary>
		private ArrayList docPage(Command cmd)
		{
			return page(cmd,DOC_PAGE_SIZE,"SELECT ID,Title,DocType,KeyWord,Content,FileName FROM Doc "+
				"WHERE Title LIKE ? OR Content LIKE ? OR KeyWord LIKE ? OR DocType LIKE ? ORDER BY ID",4);
		}

		/// <summary>
		/// The rows of page RetInt1 of the query, whose marks all take the search words of RetString;
		/// RetInt1 is first kept within the pages there are.
		/// </summary>
		private ArrayList page(Command cmd,int size,string sql,int marks)
		{
			object[] words=new object[marks];
			for(int i=0;i<marks;i++)
				words[i]="%"+cmd.RetString+"%";
			ArrayList rows=new ArrayList();
			run(sql,rows,words);
			cmd.RetInt1=Math.Max(0,Math.Min(cmd.RetInt1,(rows.Count-1)/size));
			int first=cmd.RetInt1*size;
			return rows.GetRange(first,Math.Min(size,rows.Count-first));
		}

		/// <summary>
		/// Runs SQL with its values for the ? marks, on a connection of its own; with rows, the rows
		/// read are added to it. A database error is logged and gives false.
		/// </summary>
		private bool run(string sql,ArrayList rows,params object[] values)
		{
			OleDbConnection con=Utils.newCon();
			try
			{
				con.Open();
				OleDbCommand dbCmd=new OleDbCommand(sql,con);
				foreach(object value in values)
					dbCmd.Parameters.AddWithValue("?",value);
				if(rows==null)
				{
					dbCmd.ExecuteNonQuery();
					return true;
				}
				OleDbDataReader reader=dbCmd.ExecuteReader();
				while(reader.Read())
				{
					object[] row=new object[reader.FieldCount];
					reader.GetValues(row);
					rows.Add(row);
				}
				reader.Close();
				return true;
			}
			catch(Exception e)
			{
				Utils.error(e.ToString());
				return false;
			}
			finally
			{
				con.Close();
			}
		}

		/// <summary>
		/// n and p move; b leaves a search for the whole list, or else leaves the view. Gives false
		/// when the member left.
		/// </summary>
		private bool move(Command cmd,string key)
		{
			if(key.Equals("n"))
				cmd.RetInt1++;
			else if(key.Equals("p"))
				cmd.RetInt1--;
			else if(key.Equals("b") && cmd.RetString.Equals(""))
			{
				leave(cmd);
				return false;
			}
			else if(key.Equals("b"))
			{
				cmd.RetString="";
				cmd.RetInt1=0;
			}
			return true;
		}

		/// <summary>
		/// Asks the question of a view's key and gives true; d, the delete, is for admins only.
		/// </summary>
		private bool askFor(Command cmd,string key,string[] keys,Utils.ConstStringType[] questions,Command.CommandState[] states)
		{
			int at=Array.IndexOf(keys,key);
			if(at<0 || (key.Equals("d") && !isAdmin(cmd.Sender)))
				return false;
			ask(cmd,states[at],questions[at]);
			return true;
		}

		private void leave(Command cmd)
		{
			cmd.State=Command.CommandState.COMMAND_READY;
			send(cmd.Sender,Utils.ConstStringType.ROOT_TIP);
		}

		private void ask(Command cmd,Command.CommandState state,Utils.ConstStringType question)
		{
			cmd.State=state;
			send(cmd.Sender,question);
		}

		private void send(Contact contact,params Utils.ConstStringType[] texts)
		{
			string text="";
			foreach(Utils.ConstStringType type in texts)
				text+=(text.Equals("")?"":"\r\n")+Utils.getConstStr(type);
			contact.SendMessage(text);
		}

		private ArrayList othersOnline(Contact contact)
		{
			ArrayList others=new ArrayList();
			foreach(Contact member in TableStore.Contacts.Values)
				if(member.Online && !member.Mail.Equals(contact.Mail))
					others.Add(member);
			return others;
		}

		private bool isAdmin(Contact contact)
		{
			return Array.IndexOf(ServerConfig.Admins,contact.Mail)>=0;
		}
	}
}
