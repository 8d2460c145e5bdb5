/*
 * Drives the running robot end to end over Member line connections, saying lines and waiting for
 * the replies GroupServer builds from Utils strings. The tests share one service and one database,
 * so members, messages and documents left by one test remain for the next.
 */
using System;
using System.IO;
using System.Threading;
using GroupCommServer;
using Xunit;

namespace GroupCommServer.Tests
{
	/// <summary>
	/// The shared collection runs these tests one at a time against a single ServiceFixture.
	/// </summary>
	[Collection("service")]
	public class GroupServerTests
	{
		[Fact]
		public void HelpShowsItemsAndLeaves()
		{
			using(Member alice=new Member("alice@example.com Alice"))
			{
				alice.Say("help");
				alice.Expect(Utils.ConstStringType.HELP_MENU);
				alice.Say("3");
				// Item 3 is the third help text, and send joins it to the item tip with a line
				// break.
				alice.Expect(Utils.getConstStr(Utils.ConstStringType.HELP_NOFITY)+"\r\n"+Utils.getConstStr(Utils.ConstStringType.HELP_ITEM_TIP));
				alice.Say("b");
				alice.Expect(Utils.ConstStringType.ROOT_TIP);
				alice.Say("4");
				alice.Expect(Utils.ConstStringType.COMMAND_UNKNOW);
			}
		}

		[Fact]
		public void ListShowsMembersOnlineAndOffline()
		{
			using(Member alice=new Member("alice@example.com Alice"))
			{
				// Carol signs in and hangs up, but her entry stays in the member table with Online
				// false; the sleep gives the server time to see the close.
				new Member("carol@example.com Carol").Dispose();
				Thread.Sleep(1000);
				alice.Say("list");
				// Each member's line ends with a line break and the reply adds another, so a blank
				// line marks the end of the list.
				string list=alice.Expect("\r\n\r\n");
				Assert.Contains("Alice alice@example.com online",list);
				Assert.Contains("Carol carol@example.com offline",list);
			}
		}

		[Fact]
		public void NotifyReachesOtherMembers()
		{
			using(Member alice=new Member("alice@example.com Alice"))
			using(Member bob=new Member("bob@example.com Bob"))
			{
				alice.Say("n hello - team");
				bob.Expect(Utils.getConstStr(Utils.ConstStringType.NOTIFY_RETURN_TITLE,"Alice")+"hello - team");
				alice.Expect(Utils.ConstStringType.NOTIFY_SUCESSED_POSITION);
				alice.Say("notify");
				alice.Expect(Utils.ConstStringType.NOTIFY_INPUT_INFO);
				// While the notice is awaited, the next line is taken as the notice itself, so
				// even b is sent out.
				alice.Say("b");
				bob.Expect(Utils.getConstStr(Utils.ConstStringType.NOTIFY_RETURN_TITLE,"Alice")+"b");
			}
		}

		[Fact]
		public void ChatUnderOptionOneEndsWithTheOpener()
		{
			using(Member alice=new Member("alice@example.com Alice"))
			using(Member bob=new Member("bob@example.com Bob"))
			{
				alice.Say("chat");
				alice.Expect(Utils.ConstStringType.CHAT_OPTION_SELECT);
				alice.Say("3");
				alice.Expect(Utils.ConstStringType.CHAT_OPTION_SELECT);
				// Bob is the only other member online, so the room holds Alice and Bob under
				// option 1, with Alice as the opener.
				alice.Say("1");
				bob.Expect(Utils.ConstStringType.CONTACT_JOINED_WELCOME_MSG);
				alice.Say("hi all");
				bob.Expect("Alice: hi all");
				bob.Say("b");
				alice.Expect("Bob: b");
				bob.Say("still in");
				alice.Expect("Bob: still in");
				// The opener's b empties the room and sends every other member back to the root.
				alice.Say("b");
				alice.Expect(Utils.ConstStringType.ROOT_TIP);
				bob.Expect(Utils.ConstStringType.ROOT_TIP);
				bob.Say("xyz");
				bob.Expect(Utils.ConstStringType.COMMAND_UNKNOW);
			}
		}

		[Fact]
		public void BoardAddsMovesSearchesAndDeletes()
		{
			using(Member admin=new Member("admin@example.com Admin"))
			{
				admin.Say("m");
				admin.Expect(Utils.ConstStringType.MSG_ROOT_TIP_ADMIN);
				admin.Say("a");
				admin.Say("first note");
				admin.Expect(Utils.ConstStringType.MSG_ADD_SUCEED_INFO);
				admin.Say("a");
				admin.Say("second note");
				admin.Expect(Utils.ConstStringType.MSG_ADD_SUCEED_INFO);
				// Messages are shown newest first, one per view, so position 0 is the second note
				// and n moves to the first.
				Assert.Contains("second note",admin.Expect(Utils.ConstStringType.MSG_ROOT_TIP_ADMIN));
				admin.Say("n");
				Assert.Contains("first note",admin.Expect(Utils.ConstStringType.MSG_ROOT_TIP_ADMIN));
				admin.Say("p");
				Assert.Contains("second note",admin.Expect(Utils.ConstStringType.MSG_ROOT_TIP_ADMIN));
				admin.Say("s");
				admin.Say("first");
				Assert.Contains("first note",admin.Expect(Utils.ConstStringType.MSG_ROOT_TIP_ADMIN));
				admin.Say("d");
				admin.Say("n");
				admin.Expect(Utils.ConstStringType.MSG_DEL_FAILED_INFO);
				Assert.Contains("first note",admin.Expect(Utils.ConstStringType.MSG_ROOT_TIP_ADMIN));
				admin.Say("d");
				admin.Say("y");
				admin.Expect(Utils.ConstStringType.MSG_DEL_SUCEED_INFO);
				// No row matches now, so page clamps RetInt1 to Math.Max(0,Math.Min(0,-1)) = 0 and
				// the page is empty.
				Assert.DoesNotContain("note",admin.Expect(Utils.ConstStringType.MSG_ROOT_TIP_ADMIN));
				admin.Say("b");
				Assert.Contains("second note",admin.Expect(Utils.ConstStringType.MSG_ROOT_TIP_ADMIN));
				// With one row left, n makes RetInt1 1, which page clamps to (1-1)/1 = 0, so the
				// second note stays shown.
				admin.Say("n");
				Assert.DoesNotContain("first note",admin.Expect(Utils.ConstStringType.MSG_ROOT_TIP_ADMIN));
			}
		}

		[Fact]
		public void FolderUploadsListsDownloadsSearchesAndDeletes()
		{
			byte[] alpha=new byte[]{1,2,3};
			using(Member admin=new Member("admin@example.com Admin"))
			{
				admin.Say("doc");
				admin.Expect(Utils.ConstStringType.DOC_ROOT_TIP_ADMIN);
				admin.Say("a");
				// 101 zero bytes exceed MaxFileSize and the command keeps waiting for a file, so
				// alpha needs no new a.
				admin.Say("FILE big.bin "+Convert.ToBase64String(new byte[101]));
				admin.Expect(Utils.ConstStringType.DOC_ADD_FILE_TOO_LARGE);
				foreach(string name in new string[]{"alpha","beta"})
				{
					if(name.Equals("beta"))
						admin.Say("a");
					admin.Say("FILE "+name+".bin "+Convert.ToBase64String(alpha));
					admin.Say(name+" title");
					admin.Say(name+" text");
					admin.Say(name+" words");
					admin.Say(name+" type");
					admin.Expect(Utils.ConstStringType.DOC_ADD_SUCCESS);
				}
				string page=admin.Expect(Utils.ConstStringType.DOC_ROOT_TIP_ADMIN);
				Assert.Contains("[1] alpha title (alpha type) alpha words\r\nalpha text",page);
				Assert.Contains("[2] beta title",page);
				admin.Say("down");
				admin.Say("7");
				admin.Expect(Utils.ConstStringType.DOC_VIEW_NOT_EXIST_RE_INPUT);
				admin.Say("1");
				// The file arrives as FILE, then the stored name with its random prefix, then the
				// base64 data.
				admin.Expect("FILE ");
				string stored=admin.Expect(" ");
				Assert.EndsWith("_alpha.bin",stored);
				Assert.Equal(alpha,Convert.FromBase64String(admin.Expect("\r\n")));
				admin.Expect(Utils.ConstStringType.DOC_VIEW_SUCCESS);
				admin.Expect(Utils.ConstStringType.DOC_ROOT_TIP_ADMIN);
				admin.Say("s");
				admin.Say("beta");
				page=admin.Expect(Utils.ConstStringType.DOC_ROOT_TIP_ADMIN);
				Assert.Contains("[2] beta",page);
				Assert.DoesNotContain("[1]",page);
				admin.Say("b");
				admin.Say("d");
				// Deleting ID 1 removes both its row and its stored file.
				admin.Say("1");
				admin.Expect(Utils.ConstStringType.DOC_DEL_SUCCESS);
				Assert.DoesNotContain("[1]",admin.Expect(Utils.ConstStringType.DOC_ROOT_TIP_ADMIN));
				Assert.False(File.Exists(Utils.FileStoreDir+stored));
			}
		}
	}
}
