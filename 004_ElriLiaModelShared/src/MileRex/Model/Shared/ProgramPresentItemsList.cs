using System.Collections.Generic;
using System.IO;
using System.Linq;
using ElriLia.Model.Shared.Setup;
using MileRex.Lst;

namespace MileRex.Model.Shared
{
    /// <summary>
    /// The files of the run's installed program as its file list names them; the flagged rows are its programs.
    /// </summary>
    public class ProgramPresentItemsList
    {
        public List<Row> RowList { get; } = new List<Row>();

        public static ProgramPresentItemsList GetAll()
        {
            var list = new ProgramPresentItemsList();
            list.RowList.AddRange((InstallableLst.Load(Controller.Run.InstallDirectory)?.LstList ?? new List<LstItem>())
                .Select(m => new Row { FileName = m.FullName, IsFlag = m.Exe == "1" }));
            return list;
        }

        public class Row
        {
            /// <summary>The path in the program folder.</summary>
            public string FileName { get; set; }

            public bool IsFlag { get; set; }

            public string ExeName => Path.GetFileName(FileName);
        }
    }
}
