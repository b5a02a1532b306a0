/*
 * Describes one file of a program by name, a remote flag, a local path and a server-side path.
 * Equality and hashing use only the name and the local path, so items differing just in remote
 * path or flag count as equal.
 */
using MileRex.Model.Shared;

namespace ElriLia.Model.Shared.ProgramInfo.FileItems
{
	public class FileItem : IFileItem
	{
		private string fileName;
		private bool isRemote;
		private string localFullPath;
		private string remoteFullPath;

		public FileItem(string fileName, bool isRemote, string fullPath)
		{
			this.fileName = fileName;
			this.isRemote = isRemote;
			localFullPath = fullPath;
		}

		/// <summary>
		/// Leaves the local path null, so Length reports 0 until FullPath is set.
		/// </summary>
		public FileItem(string fileName, bool isRemote)
		{
			this.fileName = fileName;
			this.isRemote = isRemote;
		}

		public string FileName
		{
			get { return fileName; }
			set { fileName = value; }
		}

		public bool IsRemote
		{
			get { return isRemote; }
			set { isRemote = value; }
		}

		public string FullPath
		{
			get { return localFullPath; }
			set { localFullPath = value; }
		}


		/// <summary>
		/// Drops any directory part of the name, so "bin\a.dll" gives "a.dll".
		/// </summary>
		public string ShortName => System.IO.Path.GetFileName(fileName);

		/// <summary>
		/// Size of the local file; 0 while it is not there.
		/// </summary>
		public long Length => !isRemote && System.IO.File.Exists(localFullPath) ? new System.IO.FileInfo(localFullPath).Length : 0;

		/// <summary>
		/// Serversides path
		/// </summary>
		public string RemoteFullPath
		{
			get { return remoteFullPath; }
			set { remoteFullPath = value; }
		}

		public override bool Equals(object obj)
		{
			return obj is FileItem item &&
				   fileName == item.fileName &&
				   string.Equals(localFullPath, item.localFullPath);
		}

		public override int GetHashCode()
		{
			var hashCode = 1668641204;
			hashCode = hashCode * -1521134295 + fileName.GetHashCode();
			// A null local path hashes like an empty one, in step with Equals, which treats two
			// null paths as equal.
			hashCode = hashCode * -1521134295 + (localFullPath ?? "").GetHashCode();
			return hashCode;
		}

	}
}
