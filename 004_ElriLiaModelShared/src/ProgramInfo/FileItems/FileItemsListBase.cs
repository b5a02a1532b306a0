/*
 * Generic list of file items whose subclasses define the full enumeration; ContainFile scans the
 * list linearly, matching by each item's Equals.
 */
using MileRex.Model.Shared;
using System.Collections.Generic;
using System.Linq;

namespace ElriLia.Model.Shared.ProgramInfo.FileItems
{
	public abstract class FileItemsListBase<T> : List<T> where T : IFileItem
	{
		public abstract IEnumerable<T> EnumerateAllFiles();

		public FileItemsListBase() : base()
		{ }

		public FileItemsListBase(IEnumerable<T> items) : base(items)
		{ }

		public bool ContainFile(T file)
		{
			return this.Any(m => m.Equals(file));
		}
	}
}
