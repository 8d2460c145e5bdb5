/*
 * Plain record of one document's title, content, keyword, type and file.
 */
namespace GroupCommServer
{
	public class DocItem
	{
		public string Title,Content,KeyWord,DocType,FileName;
		public DocItem()
		{
			Title="";Content="";KeyWord="";DocType="";FileName="";
		}
	}
}
