/*
 * Turns one line of user text into a command: a command word, up to three dash-prefixed parameters
 * and trailing free data, then maps the word to a CommandType. The constructor must call parseWord
 * before parseCommand, because parseCommand reads the CommandText that parseWord fills. getCommand
 * either builds and parses a new Command or reuses one passed in as clientData. A reused command
 * keeps its Type, State and Data fields and gets the raw text in Parameter1 without reparsing, so
 * callers can drive multi-step dialogs through State.
 */
using System;

namespace GroupCommServer
{
	public class Command
	{
		/// <summary>
		/// Values are grouped by hundreds per area: 1xx help pages, 201 notify, 3xx chat, 4xx
		/// messages, 5xx documents; the DOC_NEW_1..5 values are consecutive steps.
		/// </summary>
		public enum CommandState
		{
			COMMAND_READY = 0, 
			HELP_ROOT_MENU = 101,
			HELP_CHAT = 102,
			HELP_LIST = 103,
			HELP_NOTIFY = 104,
			HELP_MSG_MENU = 105,
			HELP_MSG_VIEW = 106,
			HELP_MSG_NEW = 107,
			HELP_MSG_DEL = 108,
			HELP_DOC_MENU = 109,
			HELP_DOC_VIEW = 110,
			HELP_DOC_NEW = 111,
			HELP_DOC_DEL = 112,
			NOTIFY = 201,
			CHAT = 301,CHAT_OPTION_ONLINE = 302,
			MSG_VIEW = 401,MSG_NEW = 402,MSG_DEL = 403,
			MSG_SEARCH_INPUT=404,MSG_SEARCH_VIEW=405,
			DOC_VIEW = 501,DOC_DEL = 502,DOC_DOWN = 503,
			DOC_NEW_1_FILE_UPLOAD=504,
			DOC_NEW_2_TITLE=505,DOC_NEW_3_CONTENT=506,DOC_NEW_4_KEYWORD=507,DOC_NEW_5_TYPE=508,
			DOC_SEARCH_INPUT=509,DOC_SEARCH_VIEW=510
			}
		public enum CommandType
		{
			TYPE_HELP=1,TYPE_LIST=2,TYPE_CHAT=3,TYPE_MSG=4,TYPE_NOTIFY=5,TYPE_DOC=6,
			TYPE_TEXT_DATE=100,TYPE_FILE_DATE=101,TYPE_ERROR=-1000}
		/// <summary>
		/// States of the character scanner in parseWord.
		/// </summary>
		private const int STATE_COMMAND=0,STATE_PARAORDATA=1,STATE_PARA=2,STATE_DATA=3;
		
		
		//命令结构
		private string CommandText;
		public Command.CommandState State;
		public Command.CommandType Type;
		public DotMSN.Contact Sender;
		public string Data1,Data2;
		public string Parameter1,Parameter2,Parameter3;
		
		public string RetString;
		public int RetInt1;
		public object RetObject1;
		
		/// <summary>
		/// Next parameter slot (1 to 3); words after the third are dropped but the index still
		/// advances.
		/// </summary>
		private int paraIndex=1;
		
		public Command(DotMSN.Contact tSender,string cmdStr)
		{
			Sender=tSender;
			CommandText="";
			Parameter1="";Parameter2="";Parameter3="";
			RetString="";
			
			Data1="";
			Data2="";
			
			parseWord(cmdStr);
			parseCommand();
			State=CommandState.COMMAND_READY;
		}
		/// <summary>
		/// A reused command is not reparsed, so cmdStr is only visible through Parameter1. The
		/// sender is replaced only when tSender is non-null.
		/// </summary>
		public static Command getCommand(object clientData,DotMSN.Contact tSender,string cmdStr)
		{
			Command ret;
            if (clientData == null)
                ret = new Command(tSender, cmdStr);
            else
            {
                // Throws InvalidCastException if clientData is not a Command.
                ret = (Command)clientData;
                ret.Parameter1 = cmdStr;
            }
            if (tSender != null)
            {
                ret.Sender = tSender;
            }
            return ret;
		}
		/// <summary>
		/// Example: "m -v hello world" gives CommandText "m", Parameter1 "v" and Data1 "hello
		/// world". Leading spaces and dashes are skipped, so "-h" gives CommandText "h".
		/// </summary>
		private void parseWord(string cmdStr)
		{
			int state=STATE_COMMAND;
			char c=' ';
			
			int i=0;
			char[] aCmd=cmdStr.ToCharArray();
			string word="";
			while(i<aCmd.Length)
			{
				c=aCmd[i];
				
				switch(state)
				{
					case STATE_COMMAND:
						// Leading spaces are skipped because word is still empty.
						if(c==' ')
						{
							if(!word.Equals(""))
							{
								CommandText=word;
								word="";
								state=STATE_PARAORDATA;
							}
						}
						else if(c=='-' && !word.Equals(""))
						{
							// A dash right after the word, as in "m-v", ends the command word and
							// starts a parameter.
							CommandText=word;
							word="";
							state=STATE_PARA;
						}
						else if(c!='-')
							word+=c;
						i++;
						break;
					// Trace "d -s report": '-' switches to parameter mode, "s" becomes Parameter1
					// at the space, then 'r' switches to data and Data1 becomes "report".
					case STATE_PARAORDATA:
						if(c=='-')
						{
							state=STATE_PARA;
							i++;
						}
						else if(c ==' ')
						{
							i++;
						}
						else
						{
							// i is not advanced, so this character is read again as the first
							// character of the data.
							state=STATE_DATA;
						}
						break;
					case STATE_PARA:
						if(c==' ')
						{
						  	if(!word.Equals(""))
						  	{
						  		setParameter(word);
						   		word="";
						   		state=STATE_PARAORDATA;
						   	}
						   	i++;
						}
						else if(c=='-')
						{
							// Back-to-back dashes give an empty word, which setParameter ignores;
							// "-a-b" gives two parameters.
							setParameter(word);
							word="";
							i++;
						}
						else
						{
							word+=c;
							i++;
						}
						break;
					case STATE_DATA:
						// Data keeps every later character verbatim, including spaces and dashes.
						word+=c;
						i++;
						
						break;
				}
			}
			
			// Flushes the pending word; in STATE_PARAORDATA nothing is pending.
			switch(state)
			{
				case STATE_COMMAND:
					CommandText=word;
					break;
				case STATE_PARA:
					setParameter(word);
					break;
				case STATE_DATA:
					Data1=word;
					break;
			}
		}
		private void setParameter(string str)
		{
			// Empty words do not use up a parameter slot.
			if(str.Equals(""))
				return;
			switch(paraIndex)
			{
				case 1:
					Parameter1=str;
					break;
				case 2:
					Parameter2=str;
					break;
				case 3:
					Parameter3=str;
					break;
			}
			paraIndex++;
		}
		private void parseCommand()
		{
			/*  
				Help     				-h | -help | -? | h | help	   | ?
				Chat	    		     -c | -chat | c | chat
				List		  		    -l | -list | l | list
				Notify				  -n | -notify | n | notify
				Msg				       -m | -msg | -message | m | msg | message
				Document			  -d | -doc | -document | d | doc | document

			*/
			switch(CommandText.ToLower().Trim())
			{
				case "?": case "h": case "help":
					Type=CommandType.TYPE_HELP;
					break;
				case "l": case "list":
					Type=CommandType.TYPE_LIST;
					break;
				case "c": case "chat":
					Type=CommandType.TYPE_CHAT;
					break;
				case "n": case "notify":
					Type=CommandType.TYPE_NOTIFY;
					break;
				case "m": case "msg": case "message":
					Type=CommandType.TYPE_MSG;
					break;
				case "d": case "doc": case "document":
					Type=CommandType.TYPE_DOC;
					break;
				default:
					// Any other word, including empty input, is treated as plain text data.
					Type=CommandType.TYPE_TEXT_DATE;
					break;
			}
		}
		
		private void checkCommand()
		{
		
		}
	}
}
