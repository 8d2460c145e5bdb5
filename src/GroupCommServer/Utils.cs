/*
 * Provides shared static services for the server. init finds the folder of the running assembly,
 * derives the file-store path, and opens one database connection and an event log. The
 * one-argument Query and Excute overloads and error then reuse that connection and log. Callers
 * needing their own connection take one from newCon and pass it to the two-argument overloads.
 * User-facing text comes from getConstStr, which maps ConstStringType members to fixed strings and
 * can fill placeholders. Small helpers escape text for SQL literals, parse integers with a
 * fallback, test dates and draw random numbers.
 */
namespace GroupCommServer
{
	using System;
	using System.Data.OleDb;
	using System.Reflection;
	using System.Diagnostics;
	

	public class Utils
	{
		/// <summary>
		/// Keys for getConstStr. The numeric codes are explicit and not contiguous: MAIN_MENU is
		/// 0x66 and the two admin tips are 0x84 and 0x86. A new member therefore needs an unused
		/// value and its own case in getConstStr, or it falls to the default and yields an empty
		/// string.
		/// </summary>
		public enum ConstStringType
		{
			// command not found
			COMMAND_UNKNOW=0x00,

			// help main menu strings
			HELP_TITLE=0x01,
			HELP_MENU=0x02,
			MAIN_MENU=0x66,
			HELP_LIST=0x03,
			HELP_CHAT=0x04,
			HELP_NOFITY=0x05,
			HELP_MSG_MENU=0x06,
			HELP_MSG_VIEW=0x07,
			HELP_MSG_NEW=0x08,
			HELP_MSG_DEL=0x09,
			HELP_DOC_MENU=0x0A,
			HELP_DOC_VIEW=0x0B,
			HELP_DOC_NEW=0x0C,
			HELP_DOC_DEL=0x0D,
			HELP_RETURN_FIX=0x0E,
			
			// chat strings
			CHAT_OPTION_SELECT=0x0F,
			
			// the msg send to the one who joined the chat
			CONTACT_JOINED_WELCOME_MSG=0x10,
			
			// the message recieved
			NOTIFY_RETURN_TITLE=0x11,
			
			// root position strings
			ROOT_POSITION=0x12,
			ROOT_TIP=0x13,
			HELP_ROOT_POSITION=0x14,
			HELP_ROOT_TIP=0x15,
			ROOT_RETURN_POSITION=0x16,
			
			// help item
			HELP_ITEM_POSITION=0x17,
			HELP_ITEM_TIP=0x18,
			
			//list
			LIST_ROOT_POSITION=0x19,
			LIST_ROOT_TIP=0x1A,
			
			//chat
			CHAT_ROOT_POSITION=0x1B,
			CHAT_ROOT_TIP=0x1C,
			
			//notify
			NOTIFY_SUCESSED_POSITION=0x1D,
			NOTIFY_SUCESSED_TIP=0x1E,

			//msg
			MSG_ROOT_POSITION=0x1F,
			MSG_ROOT_TIP=0x20,
			MSG_ROOT_TIP_ADMIN=0x84,
			
			//doc
			DOC_ROOT_POSITION=0x21,
			DOC_ROOT_TIP=0x22,
			DOC_ROOT_TIP_ADMIN=0x86,
			
			//notify input
			NOTIFY_INPUT_POSITION=0x23,
			NOTIFY_INPUT_TIP=0x24,
			NOTIFY_INPUT_INFO=0x25,
			
			//msg add
			MSG_ADD_INPUT_INFO=0x26,
			MSG_ADD_SUCEED_INFO=0x27,
			
			
			//msg del
			MSG_DEL_INPUT_INFO=0x28,
			MSG_DEL_SUCEED_INFO=0x29,
			
			
			//exception !
			MSG_ADD_FAILED_INFO=0x2A,
			MSG_DEL_FAILED_INFO=0x2B,
			
			//doc add
			DOC_ADD_FILE_TOO_LARGE=0x2C,
			DOC_ADD_INPUT_TITLE=0x2D,
			DOC_ADD_INPUT_CONTENT=0x2E,
			DOC_ADD_INPUT_KEYWORD=0x2F,
			DOC_ADD_INPUT_TYPE=0x30,
			DOC_ADD_SUCCESS=0x31,
			
			//doc add excpetion
			DOC_ADD_FAILED=0x32,


			//doc del excpetion
			DOC_DEL_FAILED=0x33,
			DOC_DEL_SUCCESS=0x34,
			DOC_DEL_INPUTE=0x35,

			
			//doc add file

			DOC_ADD_FILE=0x36,
			
			//doc view excpetion
			DOC_VIEW_FAILED=0x37,
			DOC_VIEW_SUCCESS=0x38,
			DOC_VIEW_INPUTE=0x39,
			DOC_DEL_NOT_EXIST_RE_INPUT=0x3A,
			DOC_VIEW_NOT_EXIST_RE_INPUT=0x3B,
			//chat

			CHAT_NO_OTHER_ONLINE=0x3C,
		}

		/// <summary>
		/// Event log written by error; it stays null until init runs, so calling error before init
		/// throws.
		/// </summary>
		static System.Diagnostics.EventLog sysLog;
				
		/// <summary>
		/// Connection shared by the one-argument Query and Excute overloads; init opens it and
		/// release closes it.
		/// </summary>
		static System.Data.OleDb.OleDbConnection myCon;
		/// <summary>
		/// Folder of the running assembly, set by both init and newCon.
		/// </summary>
		public static String BaseDir;
		/// <summary>
		/// As set here it ends in a backslash, so a stored file name can be appended directly.
		/// </summary>
		public static String FileStoreDir;

		/// <summary>
		/// One generator for the whole process, so repeated calls to randomNum continue one
		/// sequence instead of reseeding each time.
		/// </summary>
		private static Random random=new Random();

		public Utils()
		{
		}

		/// <summary>
		/// Must run once before Query(SQL), Excute(SQL), error or release, since those use the
		/// connection and log created here.
		/// </summary>
		public static void init()
		{
			sysLog=new System.Diagnostics.EventLog();
			sysLog.Source="GroupCommService";
			sysLog.Clear();
			
			// Location is the full path of the assembly file, including the file name, which the
			// next step strips off.
			BaseDir=System.Reflection.Assembly.GetExecutingAssembly().Location;
			// Cuts the assembly path back to its folder, so "C:\svc\app.exe" gives "C:\svc" on
			// Windows, where the separator is the backslash.
			BaseDir=BaseDir.Substring(0,BaseDir.LastIndexOf(System.IO.Path.DirectorySeparatorChar));
			// For an assembly folder C:\svc this gives C:\svc\filestore\ with a trailing
			// separator.
			FileStoreDir=BaseDir+"\\filestore\\";

			// The database file commdata.mdb is expected next to the assembly; if Open throws,
			// init stops there and the shared connection is left unopened.
			myCon=new System.Data.OleDb.OleDbConnection("Provider=Microsoft.Jet.OLEDB.4.0;Data Source="+BaseDir+"\\commdata.mdb");
			myCon.Open();
		}

		/// <summary>
		/// Repeats the path setup of init, so it also works without init, and returns a connection
		/// that is not yet opened; the caller must call Open before passing it to Query or Excute
		/// and is responsible for closing it.
		/// </summary>
		public static System.Data.OleDb.OleDbConnection newCon(){
			BaseDir=System.Reflection.Assembly.GetExecutingAssembly().Location;
			BaseDir=BaseDir.Substring(0,BaseDir.LastIndexOf(System.IO.Path.DirectorySeparatorChar));
			FileStoreDir=BaseDir+"\\filestore\\";

			System.Data.OleDb.OleDbConnection theCon=new System.Data.OleDb.OleDbConnection("Provider=Microsoft.Jet.OLEDB.4.0;Data Source="+BaseDir+"\\commdata.mdb");
			return theCon;
		}

		public static void debug(String str)
		{
		}

		/// <summary>
		/// Writes an Error entry under the GroupCommService source set in init.
		/// </summary>
		public static void error(String str)
		{
			sysLog.WriteEntry(str,EventLogEntryType.Error);
		}

		public static System.Data.OleDb.OleDbDataReader Query(String SQL)
		{
			// Runs against the connection opened by init.
			return Query(SQL,myCon);
		}

		public static System.Data.OleDb.OleDbDataReader Query(String SQL,System.Data.OleDb.OleDbConnection theCon)
		{
			System.Data.OleDb.OleDbCommand myCommand = new System.Data.OleDb.OleDbCommand(SQL,theCon);
			// The caller must close the returned reader; the connection itself stays open after
			// it.
			return myCommand.ExecuteReader();
		}

		public static void Excute(String SQL)
		{
			Excute(SQL,myCon);
		}

		public static void Excute(String SQL,System.Data.OleDb.OleDbConnection theCon)
		{
			// Echoes the SQL text to the console before running it; the affected-row count from
			// ExecuteNonQuery is discarded.
			System.Console.WriteLine(SQL);
			System.Data.OleDb.OleDbCommand myCommand = new System.Data.OleDb.OleDbCommand(SQL,theCon);
			myCommand.ExecuteNonQuery();
		}

		/// <summary>
		/// Closes only the connection opened by init; connections obtained from newCon are not
		/// touched.
		/// </summary>
		public static void release()
		{
			myCon.Close();
		}

		/// <summary>
		/// Prepares text for a single-quoted SQL literal: NUL characters are dropped and each quote
		/// is doubled, so it's becomes it''s. Null gives the empty string.
		/// </summary>
		public static String EncodeSQL(String str)
		{
			if (str == null) return "";
			return str.Replace("\0","").Replace("'","''");
		}

		/// <summary>
		/// Only strips NUL characters and maps null to the empty string; quotes are left as they
		/// are.
		/// </summary>
		public static String EncodeCN(String str)
		{
			if (str == null) return "";
			return str.Replace("\0","");
		}

		/// <summary>
		/// Trims, then converts. Any exception yields def, whether from null input (Trim fails),
		/// non-numeric text or a value outside the Int32 range. Example: " 42 " gives 42, while
		/// "4x" or "3000000000" gives def.
		/// </summary>
		public static int toInt(String str , int def)
		{
			try 
			{
				return Convert.ToInt32(str.Trim());
			}
			catch (Exception e)
			{
				e.ToString();
				return def;
			}
		}

		/// <summary>
		/// Substitutes every occurrence of [%ValueKey1%] in the looked-up text. For example,
		/// NOTIFY_RETURN_TITLE with "user1" gives "user1 notify in the Bulletin Board" followed by
		/// CRLF. Texts without the placeholder come back unchanged.
		/// </summary>
		public static String getConstStr(ConstStringType configStrType,String keyValue1)
		{
			return getConstStr(configStrType).Replace("[%ValueKey1%]",keyValue1);
		}
		public static String getConstStr(ConstStringType configStrType,String keyValue1,String keyValue2)
		{
			// ValueKey1 is replaced first and ValueKey2 second, so the second pass also sees any
			// placeholder text introduced by keyValue1.
			return getConstStr(configStrType).Replace("[%ValueKey1%]",keyValue1).Replace("[%ValueKey2%]",keyValue2);
		}

		/// <summary>
		/// Returns the fixed text for a key. Lines inside a text are separated by CRLF; some texts
		/// end with one and others do not, so callers joining texts control the spacing themselves.
		/// </summary>
		public static String getConstStr(ConstStringType configStrType)
		{			
			switch (configStrType) 
			{				
				case ConstStringType.COMMAND_UNKNOW:
					return "The order can't be read.";
				case ConstStringType.HELP_TITLE:
					return "MSN团队辅助沟通软件帮助系统\r\n";
				// Top-level command menu; ROOT_TIP lists the same orders on a single line.
				case ConstStringType.MAIN_MENU:
					return "Key in the orders below, you can:\r\n"+
                        "\t MSG\t: to the Message Board, save or read messages. \r\n"+
                        "\t NOTIFY : to the Bulletin Board, send messages to all team members.\r\n"+
                        "\t CHAT\t: to the Chat Room, talk with all team members.\r\n"+
                        "\t DOC\t: to the Folder, save or read files.\r\n"+
                        "\t LIST\t: to the Guest Book, see the member list online.\r\n"+
						"\t HELP\t: search all the services TeamMSN offers.";
					
				case ConstStringType.HELP_MENU:
					return "1.[Guest Book]: key in the order LIST to the Guest Book, search the member list, find their basic information, get know how to contact them and if they're online at present etc.\r\n"+
                        "2.[Chat Room]: key in the order CHAT to the Chat Room, talk with all team members.\r\n"+
                        "3.[Bulletin Board]: key in the order NOTIFY to the Bulletin Board, send group messages to all team members instantly.\r\n"+
                        "4.[Message Board]: key in the order MSG to the Message Board, write or read team member messages.\r\n"+
						"5.[Folder]: key in the order DOC to the Folder, manage, upload, download, or share files.";
					
				case ConstStringType.HELP_CHAT:
            return "Function: you can chat with all team members here.\r\n"+
						"Order: CHAT or C\r\n"+
						"Example: key in CHAT or C, push Enter, to chat with all team members.\r\n";
					
				case ConstStringType.HELP_LIST:
					return "Function: tell you the basic information of team members, how to contact and if they are online.\r\n"+
						"Order: LIST or L\r\n"+
						"Example: key in LIST or L, push Enter, you can read the basic information of all team members, and find if they're online now.\r\n";
					
				case ConstStringType.HELP_NOFITY:
					return "Function: you can send instant messages to all team members here.\r\n"+
						"Order: NOTIFY or N\r\n"+
						"Example: key in NOTIFY or N, push Enter, to send instant messages to all team members.\r\n";
					
				case ConstStringType.HELP_MSG_MENU:
					return "Function: read, add, search and delete messages sent by team members.\r\n"+
						"Order: MSG or M\r\n"+
						"Example: key in MSG or M, push Enter, to the Message Board and you can read, add, search and delete messages sent by team members.\r\n";
					
				case ConstStringType.HELP_MSG_VIEW:
					return "说    明：查看团成员的留言\r\n"+
						"指令格式：[指令名称]\r\n"+
						"指令名称：notify,c\r\n"+
						"例    如：notify 请大家开始试用MSN团队辅助沟通软件!\r\n"+
						"          c 请大家开始试用MSN团队辅助沟通软件!";
					
				case ConstStringType.HELP_MSG_NEW:
					return "说    明：向团队成员群发即时通知信息\r\n"+
						"指令格式：[指令名称 信息内容]\r\n"+
						"指令名称：notify,c\r\n"+
						"例    如：notify 请大家开始试用MSN团队辅助沟通软件!\r\n"+
						"          c 请大家开始试用MSN团队辅助沟通软件!";
					
				case ConstStringType.HELP_MSG_DEL:
					return "说    明：向团队成员群发即时通知信息\r\n"+
						"指令格式：[指令名称 信息内容]\r\n"+
						"指令名称：notify,c\r\n"+
						"例    如：notify 请大家开始试用MSN团队辅助沟通软件!\r\n"+
						"          c 请大家开始试用MSN团队辅助沟通软件!";
					
				case ConstStringType.HELP_DOC_MENU:
					return "Function: read, search, upload, download and delete public files in the folder.\r\n"+
						"Order: DOC or D\r\n"+
						"Example: key in DOC or D, push Enter, to the Folder and you can read, search, upload, download and delete public files in the folder.\r\n";
					
				case ConstStringType.HELP_DOC_VIEW:
					return "说    明：向团队成员群发即时通知信息\r\n"+
						"指令格式：[指令名称 信息内容]\r\n"+
						"指令名称：notify,c\r\n"+
						"例    如：notify 请大家开始试用MSN团队辅助沟通软件!\r\n"+
						"          c 请大家开始试用MSN团队辅助沟通软件!";
					
				case ConstStringType.HELP_DOC_NEW:
					return "说    明：向团队成员群发即时通知信息\r\n"+
						"指令格式：[指令名称 信息内容]\r\n"+
						"指令名称：notify,c\r\n"+
						"例    如：notify 请大家开始试用MSN团队辅助沟通软件!\r\n"+
						"          c 请大家开始试用MSN团队辅助沟通软件!";
					
				case ConstStringType.HELP_DOC_DEL:
					return "说    明：向团队成员群发即时通知信息\r\n"+
						"指令格式：[指令名称 信息内容]\r\n"+
						"指令名称：notify,c\r\n"+
						"例    如：notify 请大家开始试用MSN团队辅助沟通软件!\r\n"+
						"          c 请大家开始试用MSN团队辅助沟通软件!";				
				case ConstStringType.CHAT_OPTION_SELECT:
					return " Please choose if:\r\n" +
						" 1. The online member can't exit the Chat Room until I leave.\r\n" +
						" 2. The online member can exit the Chat Room at any time.";
					
				case ConstStringType.CONTACT_JOINED_WELCOME_MSG:
					return "        。▍ ★∴\r\n"+
						"　　　．．．．▍▍.．    █▍ ☆ ★∵ ..../\r\n"+
						"      ◥ 祝你   █ 永远 ██  快乐  ██◤\r\n"+
						"        ◥███████████████◤\r\n"+
						"          ◥█████████████◤\r\n\r\n" +
						" 你好，我是团队沟通辅助机器人！您可以通过我与团队成员进行方便的沟通！\r\n";					
				case ConstStringType.NOTIFY_RETURN_TITLE:
					// The only text here carrying a [%ValueKey1%] placeholder; with the
					// one-argument overload the marker appears literally in the output.
					return "[%ValueKey1%] notify in the Bulletin Board\r\n";
					
				case ConstStringType.ROOT_TIP:
					return
						"Order Notes: MSG, CHAT, NOTIFY, DOC, LIST, HELP";
					
				case ConstStringType.HELP_ROOT_POSITION:
					return "The following are the functions of TeamMSN:";
					
				case ConstStringType.HELP_ROOT_TIP:
					return "[Note]: key in the number of the functions in <> to read the detailed help content. Key in the order b, exit help.";
					
				case ConstStringType.ROOT_RETURN_POSITION:
					return "TeamMSN is an instant communication robot based on MSN. Its functions involve message board, group message send, group chat online, file sharing etc. Meanwhile, it has to be set up in your computer.\r\n";					
				case ConstStringType.HELP_ITEM_TIP:
					return "Notes: key in B, push Enter, to exit help.";
					
				case ConstStringType.NOTIFY_SUCESSED_POSITION:
					return " The message has been sent successfully.";
				case ConstStringType.NOTIFY_INPUT_INFO:
					return "  Key in the message content after the order NOTIFY,  push Enter, then your message will be sent to all team members. ";
					

				// The admin and regular tips for the message board differ only by the D option for
				// deleting the current message; the folder tips below follow the same pattern.
				case ConstStringType.MSG_ROOT_TIP_ADMIN:
					return "Notes: N: next; P: previous; S: search; A: add; D: delete present message; B: exit the Message Board.";


				case ConstStringType.MSG_ROOT_TIP:
					return "Notes: N: next; P: previous; S: search; A: add; B: exit the Message Board.";
					

				case ConstStringType.DOC_ROOT_TIP_ADMIN:
					return "Notes: N: next; P: previous; S: search; DOWN: download files; A: add files; D: delete present files; B: exit the Folder.";


				case ConstStringType.DOC_ROOT_TIP:
					return "Notes: N: next; P: previous; S: search; DOWN: download files; A: add files; B: exit the Folder.";


				case ConstStringType.MSG_ADD_INPUT_INFO:
					return "If you want to add new message, please key in the content below:";
					
				case ConstStringType.MSG_DEL_INPUT_INFO:
					return "Delete present message?  Y to delete, N to cancel";
					
				case ConstStringType.MSG_ADD_SUCEED_INFO:
					return "The message has been saved in the Message Board.";
					
				case ConstStringType.MSG_DEL_SUCEED_INFO:
					return "The message has been deleted. Please go on with the next step.";
				case ConstStringType.MSG_ADD_FAILED_INFO:
					return "Adding message failed, back to the search.";
					
				case ConstStringType.MSG_DEL_FAILED_INFO:
					return "The delete has been canceled. Please go on with the next step.";

				case ConstStringType.DOC_ADD_FAILED:
					return "Adding file failed, back to the search.";
                    
				case ConstStringType.DOC_ADD_FILE_TOO_LARGE:
					return "The file is out of limitation, please add again. ";

				case ConstStringType.DOC_ADD_INPUT_CONTENT:
					return "请输入文档说明：";

				case ConstStringType.DOC_ADD_INPUT_KEYWORD:
					return "请输入搜索关健字：";

				case ConstStringType.DOC_ADD_INPUT_TITLE:
					return "Please input the title of the file:";

				case ConstStringType.DOC_ADD_INPUT_TYPE:
					return "请输入类别：";

				case ConstStringType.DOC_ADD_FILE:
					return "Please upload the file you want.";

				case ConstStringType.DOC_DEL_FAILED:
					return "Deleting file failed, back to the search.";

				case ConstStringType.DOC_DEL_INPUTE:
					return "Please input the number of the file you'll delete.";

				case ConstStringType.DOC_DEL_SUCCESS:
					return "The file has been deleted, back the search.";

				case ConstStringType.DOC_VIEW_FAILED:
					return "The file doesn't exist, please back to the search.";

				case ConstStringType.DOC_VIEW_INPUTE:
					return "Please input the number of the file you'll download.";

				case ConstStringType.DOC_VIEW_SUCCESS:
					return "The search has been finished.";

				case ConstStringType.DOC_DEL_NOT_EXIST_RE_INPUT:
					return "输入的文档编号不在本页，请重新输入正确的编号：";
					
				case ConstStringType.DOC_VIEW_NOT_EXIST_RE_INPUT:
						return "输入的文档编号不在本页，请重新输入正确的编号：";

				case ConstStringType.CHAT_NO_OTHER_ONLINE:
					return "There is no other member online at present.";



				case ConstStringType.DOC_ADD_SUCCESS:
							return "The file has been uploaded successfully. Please go on with the next step.";

                // These members, and any value without a case, have no text and yield the empty
                // string, which the placeholder overloads then return unchanged.
                case ConstStringType.HELP_RETURN_FIX:
                case ConstStringType.ROOT_POSITION:
                case ConstStringType.HELP_ITEM_POSITION:
                case ConstStringType.LIST_ROOT_POSITION:
                case ConstStringType.LIST_ROOT_TIP:
                case ConstStringType.CHAT_ROOT_POSITION:
                case ConstStringType.CHAT_ROOT_TIP:
                case ConstStringType.NOTIFY_SUCESSED_TIP:
                case ConstStringType.MSG_ROOT_POSITION:
                case ConstStringType.DOC_ROOT_POSITION:
                case ConstStringType.NOTIFY_INPUT_POSITION:
                case ConstStringType.NOTIFY_INPUT_TIP:
                default:
					return "";
			}			
 		}
		
		/// <summary>
		/// Returns a value from 0 through maxValue-1; a maxValue of 0 gives 0, and a negative value
		/// makes Random.Next throw.
		/// </summary>
		public static int randomNum(int maxValue)
		{
			return random.Next(maxValue);
		}
		
		/// <summary>
		/// Only FormatException maps to false; null input makes DateTime.Parse throw
		/// ArgumentNullException, which reaches the caller. Parsing follows the current culture, so
		/// the same string can pass on one machine and fail on another.
		/// </summary>
		public static bool IsDate(String strDate)
		{
			bool returnValue = true;
			try
			{
				DateTime.Parse(strDate);
			}
			catch(FormatException)
			{
				returnValue = false;
			}
			return returnValue;
		}
		
	}
}
