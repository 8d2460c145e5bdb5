/*
 * Checks the server end to end through a Member session and, separately, parses raw input lines
 * into Command objects to verify their type, state, options and text.
 */
using GroupCommServer;
using Xunit;

namespace GroupCommServer.Tests
{
	/// <summary>
	/// xUnit runs tests in the same collection one after another, not in parallel.
	/// </summary>
	[Collection("service")]
	public class StartTests
	{
		[Fact]
		public void GreetsAndAnswersUnknownOrder()
		{
			using(Member alice=new Member("alice@example.com Alice"))
			{
				alice.Say("xyz");
				// Unknown input gets the unknown-command text, then the root tip, joined by CRLF.
				alice.Expect(Utils.getConstStr(Utils.ConstStringType.COMMAND_UNKNOW)+"\r\n"+Utils.getConstStr(Utils.ConstStringType.ROOT_TIP));
			}
		}
	}

	public class CommandTests
	{
		[Fact]
		public void ParsesOrdersOptionsAndText()
		{
			Assert.Equal(Command.CommandType.TYPE_HELP,new Command(null,"?").Type);
			Assert.Equal(Command.CommandType.TYPE_HELP,new Command(null,"-h").Type);
			Assert.Equal(Command.CommandType.TYPE_MSG,new Command(null,"MESSAGE").Type);
			Assert.Equal(Command.CommandType.TYPE_TEXT_DATE,new Command(null,"xyz").Type);

			// The first three options fill the parameters, -e lands in none of them, and dashes
			// inside the free text stay text.
			Command cmd=new Command(null,"  d -a -b -c -e free text - with -dashes");
			Assert.Equal(Command.CommandType.TYPE_DOC,cmd.Type);
			Assert.Equal(Command.CommandState.COMMAND_READY,cmd.State);
			Assert.Equal(new string[]{"a","b","c"},new string[]{cmd.Parameter1,cmd.Parameter2,cmd.Parameter3});
			Assert.Equal("free text - with -dashes",cmd.Data1);

			cmd=new Command(null,"m-v hello");
			Assert.Equal(Command.CommandType.TYPE_MSG,cmd.Type);
			Assert.Equal("v",cmd.Parameter1);
			Assert.Equal("hello",cmd.Data1);

			// Passing the command back in continues it, so the next line fills Parameter1 and
			// Data1 keeps its value.
			Assert.Same(cmd,Command.getCommand(cmd,null,"next line"));
			Assert.Equal("next line",cmd.Parameter1);
			Assert.Equal("hello",cmd.Data1);
		}
	}
}
