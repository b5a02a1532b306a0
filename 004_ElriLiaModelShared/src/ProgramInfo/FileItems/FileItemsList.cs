/*
 * Concrete list of plain file items whose full enumeration is simply the list's own contents.
 */
using System.Collections.Generic;

namespace ElriLia.Model.Shared.ProgramInfo.FileItems
{
	public class FileItemsList : FileItemsListBase<FileItem>
	{
		public FileItemsList() : base()
		{ }

		public FileItemsList(IEnumerable<FileItem> items) : base(items)
		{ }

		public override IEnumerable<FileItem> EnumerateAllFiles()
		{
			return this;
		}
	}
}
