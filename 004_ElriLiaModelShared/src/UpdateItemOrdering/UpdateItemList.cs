using MileRex.Model.Shared;
using MileRex.Model.Shared.VersionsStuff;
using ElriLia.Model.Shared.ProgramInfo.FileItems;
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
	}
}
