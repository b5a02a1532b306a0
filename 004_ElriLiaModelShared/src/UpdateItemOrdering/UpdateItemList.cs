using BatchDTO;
using MileRex.Model.Shared.VersionsStuff;
using ElriLia.Model.Shared.ProgramInfo.FileItems;
using ElriLia.Model.Shared.Requests;
using System.Collections.Generic;
using System.Linq;

namespace UpdateItemOrdering
{
	internal class UpdateItemList : List<UpdateItem>
	{
		RenewFileVersion _versionFrom;
		RenewFileVersion _versionTo;

		public UpdateItemList() : base()
		{ }

		public RenewFileVersion VersionFrom
		{
			get => _versionFrom;
			set
			{
				_versionFrom = value;
			}
		}

		public RenewFileVersion VersionTo
		{
			get => _versionTo;
			set 
			{ 
				_versionTo = value; 
			}
		}
		/// <summary>
		/// The largest item weight, for example 5 for weights 2, 5 and 3; an empty list gives 0.
		/// </summary>
		public int Weight => this.OrderByDescending(x => x.Weight).FirstOrDefault()?.Weight ?? default;

		/// <summary>
		/// A batch: its commands in the order they are applied (each command applies one package).
		/// </summary>
		public List<UpdateItemList> Files { get; set; }

		public string Title { get; set; }

		/// <summary>Weight of the whole batch; the lighter of two batches for the same versions is kept.</summary>
		public int ApplyWeight { get; set; }

		public int MinFilesCountInSubDir { get; set; }

		public BatchUpdateInfo Update { get; set; } = new BatchUpdateInfo();

		/// <summary>The packages of the batch, in the order they are applied.</summary>
		public IEnumerable<UpdateItem> Packages => Files?.SelectMany(static c => c) ?? this;

		public RenewFile[] RenewFiles => Packages.Select(static p => new RenewFile { FileName = p.FileName, RemotePath = p.FullPath }).ToArray();

		public RenewCommand[] RenewCommands => Packages.Select(static p => new RenewCommand { FileName = p.FileName, VersionFrom = p.VersionFrom?.ToString(), VersionTo = p.VersionTo?.ToString() }).ToArray();

		/// <summary>The version the batch leads to.</summary>
		public string FileVersion => Update?.VersionTo;

		public UpdateItemList Clone()
		{
			var clone = new UpdateItemList { Title = Title, ApplyWeight = ApplyWeight, MinFilesCountInSubDir = MinFilesCountInSubDir, VersionFrom = VersionFrom, VersionTo = VersionTo,
				Files = Files == null ? null : new List<UpdateItemList>(Files),
				Update = new BatchUpdateInfo { VersionFrom = Update?.VersionFrom, VersionTo = Update?.VersionTo, WorkingPath = Update?.WorkingPath } };
			clone.AddRange(this);
			return clone;
		}

		/// <summary>
		/// Sets what applying the batch needs: its weight and the files a subfolder must keep at least.
		/// </summary>
		public UpdateItemList ApplyRequireFiles(int minFilesCountInSubDir, int weight)
		{
			MinFilesCountInSubDir = minFilesCountInSubDir;
			ApplyWeight = weight;
			Files ??= new List<UpdateItemList>();
			return this;
		}
	}
}
